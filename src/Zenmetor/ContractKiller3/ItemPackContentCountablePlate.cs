/*
 * Plate showing a countable store item's icon and amount, such as X3 for an amount of 3, with a
 * settable widget width.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ItemPackContentCountablePlate : UIElement
	{
		public LabelLocalization CountLabel;
		public StoreItemIcon Icon;

		private UIWidget _widget;

		public static ItemPackContentCountablePlate Create()
		{
			return Create<ItemPackContentCountablePlate>("GUI/Menu/Prefabs/Store/ItemPackContentCountablePlate");
		}

		public override bool IsCached()
		{
			return false;
		}

		public void Init(StoreItemRef storeItem)
		{
			Icon.Init(storeItem);
			CountLabel.nonLocalizedText = "X" + storeItem.Get_amount();
		}

		public void SetWidth(int width)
		{
			// Relies on Awake having cached the UIWidget on this object.
			_widget.width = width;
		}

		private void Awake()
		{
			_widget = GetComponent<UIWidget>();
		}
	}
}
