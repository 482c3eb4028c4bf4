/*
 * Shows a modal list of dropped items as plates in a horizontally scrolling grid, with progress
 * dots tracking the scroll. The DropRef overload orders the drops and removes duplicates, then
 * hands the store items to the main Create. The main Create loads the prefab, calls Fill to build
 * one DropItemPlate per item, and then sets the button text. OnCloseTapped runs the stored
 * callback before the dialog is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DropDialog: ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/DropDialog";

	    public LabelLocalization Title;
	    public LabelLocalization ButtonLabel;
		public UIGrid Grid;
		public UIScrollView ScrollView;
	    public ProgressDotsControl DotsControl;
	    public int DotsAmount;
		
		private Action _onClose;

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		public static DropDialog Create( IEnumerable<DropRef> dropItems, string title, Action onClose = null )
		{
            // Drops are sorted by GetItemPriority, highest first, and then grouped by their
            // underlying item. Only the first entry of each group is kept, so each duplicate
            // resolves to its highest-priority store item.
            var items = dropItems.OrderByDescending(i => GetItemPriority(i)).Select(i => i.storeItem).GroupBy(i => i.item).Select(g => g.First());
            return Create(items, false, title, onClose);
		}

        public static DropDialog Create(IEnumerable<StoreItemRef> dropItems, bool showCount, string title, Action onClose)
        {
			var dialog = ModalDialog.CreateFrom( RESOURCE_PATH ) as DropDialog;

		    dialog.Title.nonLocalizedText = title;
		    dialog.Fill(dropItems, showCount);
            dialog._onClose = onClose;
            dialog.Init();
            // The button reads "LID_CLAIM" when counts are shown and "LID_OK" otherwise; the
            // DropRef overload always passes false.
            dialog.ButtonLabel.nonLocalizedText = showCount ? Strings.GetString("LID_CLAIM") : Strings.GetString("LID_OK");
		    return dialog;
		}

        private void Fill(IEnumerable<StoreItemRef> dropItems, bool showCount)
        {
            // The dot count is integer division plus two: 7 items give 7/3 + 2 = 4 dots. The dots
            // are visible only when there are more than 3 items.
            DotsControl.Create(dropItems.Count() / 3 + 2);
            DotsControl.gameObject.SetActive(dropItems.Count() > 3);

            var isNotLastItem = dropItems.Count() > 3;

            // Up to 3 plates are centred; more than 3 are left-aligned so the row can scroll.
            ScrollView.contentPivot = isNotLastItem ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
            Grid.pivot = isNotLastItem ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
          
			foreach( var item in dropItems )
			{
				var plate = DropItemPlate.Create();
				Utils.PlaceUnderAndApplyLayer( plate.gameObject, Grid.transform );
                plate.Init(item, showCount);
				plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
			}
			
			// The grid is laid out only after all plates are parented, and then the scroll view is
			// reset to its start.
			Grid.Reposition();
            ScrollView.ResetPosition();
        }

        private static float GetItemPriority(DropRef item)
        {
            var priority = 0f;
            if (Env.play.GetRelatedWeapon(item.storeItem) != null)
            {
                priority++;
            }
            
            // Lighter items rank higher: weight 0 gives 1 and weight 3 gives 0.25. An item with a
            // related weapon gains 10, so weight 3 then scores 10.25 and outranks every item
            // without one.
            var itemPriority = 1f / (item.Get_weight () + 1f);

            return priority * 10 + itemPriority;
        }

        public void OnScrollValueChange()
        {
            // The horizontal scroll bar value drives the dot indicator.
            DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
        }

		public void OnCloseTapped()
		{
            LangUtils.InvokeEvent(_onClose);
			Destroy();
		}
	}
}
