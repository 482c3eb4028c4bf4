/*
 * Offers a purchase that unlocks a chapter early, counting down to its unlock date and closing
 * itself once that date passes. Create stores the recommendation flag, runs Init, then looks up
 * the chapter's unlock store item and builds the buy button and reward plates. A tap goes through
 * Env.play.TryToBuy, which calls back into Buy. Buy dispatches on the item type, sends
 * MessageItemBought and closes the dialog. Destroy then invokes the callback supplied to Create.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EarlyUnlockDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/EarlyUnlockDialog";
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardPartPlateLarge";

        public Transform buyButtonPlace;
        public UITimer timer;
        public EventRewards itemsPlates;

        /// <summary>
        /// Limits the countdown work in Update to roughly once per second.
        /// </summary>
        private DoRarely _timerDoRarely = new DoRarely();
        private ChapterRef _chapter;
        private StoreItemRef _earlyUnlockItem;
        /// <summary>
        /// Set when the dialog is opened as a recommendation; only then does a purchase report the
        /// recommended-item analytics event.
        /// </summary>
        private bool _isRecommendedDialog;
        private Action _onDestroyAction;

        private void InitPlate(StoreItemRef item)
        {
            _earlyUnlockItem = item;

            if (_earlyUnlockItem != null)
            {
                StoreBuyButton.CreateButton(_earlyUnlockItem, buyButtonPlace, OnBuyTapped);

                var items = new List<string>();
                if (_earlyUnlockItem is ItemPackRef)
                {
                    (_earlyUnlockItem as ItemPackRef).store_item_ids.ForEach(s => { if (items.Count < 3) items.Add(s); });
                }
                else
                {
                    items.Add(_earlyUnlockItem.id);
                }
                itemsPlates.Init(items, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            }
        }

        private void InitChapterState(ChapterRef chapter)
        {
            _chapter = chapter;
            // A chapter without an unlock store item gets no buy button or plates, and
            // _earlyUnlockItem stays null.
            if (!string.IsNullOrEmpty(chapter.Get_unlock_store_item_id()))
            {
                InitPlate(Env.play.reference.Find<StoreItemRef>(chapter.Get_unlock_store_item_id()));
            }
        }

        public static EarlyUnlockDialog Create(ChapterRef chapter, Action onDestroyAction, bool isRecommendedDialog)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EarlyUnlockDialog;
            dialog._isRecommendedDialog = isRecommendedDialog;
            dialog.Init();
            dialog.InitChapterState(chapter);
            dialog._onDestroyAction = onDestroyAction;
            return dialog;
        }

        public override void Destroy()
        {
            base.Destroy();
            // The destroy callback runs after the base teardown, on every close path: a purchase,
            // the timer expiring, or a direct Destroy call.
            LangUtils.InvokeEvent(_onDestroyAction);
        }

        void Update()
        {
            if (_chapter != null && _timerDoRarely.DoEvery(1.0f))
            {
                var now = Env.serverTime.UtcNow;
                // While the unlock date is still ahead, the remaining whole seconds are shown; for
                // example, 30.7 seconds left is truncated to 30. Once the date has passed, the
                // dialog closes itself.
                if (now <= _chapter.Get_unlock_date_utc())
                {
                    var timeLeft = _chapter.Get_unlock_date_utc() - now;
                    timer.UpdateTimer( (int)timeLeft.TotalSeconds );
                }
                else
                {
                    Destroy();
                }
            }
        }

		private void OnBuyTapped( CountableItem.Type currency, int price )
		{
		    // Buy is passed as the completion callback, so the purchase itself is carried out only
		    // when TryToBuy invokes it.
		    Env.play.TryToBuy( _earlyUnlockItem, currency, price, true, Buy );
        }

		private void Buy(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
		{	
            if (_isRecommendedDialog)
            {
                Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(_earlyUnlockItem);
            }

            // The checks run in order and the first match wins. Packs are tested on the store item
            // itself; the remaining cases are tested on the wrapped item, with ICountableRef as
            // the broadest case, checked last.
            if (item is ItemPackRef)
			{
                Env.play.BuyItemPack(item as ItemPackRef, currency, price, withConversion);
		    }
		    else if (item.item is EarlyUnlockItemRef)
		    {
				Env.play.BuyRegionUnlock( item, currency, price, withConversion );
			}
			else if (item.item is ArmorRef)
			{
				Env.play.BuyArmor( item, currency, price, withConversion );
			}
			else if (item.item is PlayerWeaponRef)
			{
				Env.play.BuyWeapon( item, currency, price, withConversion );
			}
			else if (item.item is ICountableRef)
			{
				Env.play.BuyCountable( item, currency, price, withConversion );
			}

            GameMessenger.Get<MessageItemBought>().Send(item.id, CountableItem.id(currency));

		    Destroy();
		}
    }
}
