/*
 * Buy button that shows a price with its currency's icon and forwards clicks to the callback given
 * to Init.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EquipmentBuyButton : MonoBehaviour
	{
		public LabelLocalization CurrencyAmountLabel;

		public GameObject SCIcon;
		public GameObject HCIcon;
		public GameObject TCIcon;

		Action _onClick;

		public void OnButtonClicked()
		{
			_onClick.InvokeEvent();
		}

		public void Init(CountableItem.Type currency, int price, Action onClick)
		{
			_onClick = onClick;

			// One icon shows for sc, hc or tc; any other currency shows none.
			SCIcon.SetActive(currency == CountableItem.Type.sc);
			HCIcon.SetActive(currency == CountableItem.Type.hc);
			TCIcon.SetActive(currency == CountableItem.Type.tc);

			// The price is grouped in the current culture, so 12500 reads 12,500 under en-US.
			CurrencyAmountLabel.nonLocalizedText = price.ToString("n0");
		}
	}
}
