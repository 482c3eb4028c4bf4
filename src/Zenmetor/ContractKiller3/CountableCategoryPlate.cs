/*
 * Category plate that also shows how much of one countable item the player holds. The amount is
 * read from the rules on Start and on every OnEnable. It is also pushed by amount-change messages,
 * filtered to this plate's id. OnDestroy drops the subscriptions.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CountableCategoryPlate : EquipmentCategoryPlate, 
		Message.ISubscriber, MessageCountableAmountChanged.ISubscriber
	{
		public CountableItem.Type CountableType;
		public GameObject AmountPositive;
		public GameObject AmountZero;

		public LabelLocalization AmountPositiveLabel;
		public LabelLocalization AmountZeroLabel;

		public void OnCountableAmountChanged(string id, int amount)
		{
			if (id == _countableId)
			{
				RefreshAmount(amount);
			}
		}
		private void RefreshAmount(int amount)
		{
			// Both labels get the same animated count and only the container chosen below is
			// visible, so the shown value is right on either side of zero.
			UIAnimationPresets.SetCountAndAnimate(AmountPositiveLabel, amount, f => f.ToString("n0"));
			UIAnimationPresets.SetCountAndAnimate(AmountZeroLabel, amount, f => f.ToString("n0"));

			// Zero and negative amounts both show the zero variant.
			bool nonZero = amount > 0;
			AmountPositive.SetActive(nonZero);
			AmountZero.SetActive(!nonZero);
		}

		string _countableId 
		{ 
			get { return CountableItem.id(CountableType); } 
		}

		public override void Start()
		{
			base.Start();
			// base.Start runs first, so the category icon and badge are set up before the amount.
			RefreshAmount(Env.play.rules.GetAmount(_countableId));
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		void OnEnable()
		{
			RefreshAmount(Env.play.rules.GetAmount(_countableId));
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
