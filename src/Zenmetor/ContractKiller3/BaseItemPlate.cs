/*
 * Base store plate for one item, keeping its sale or item badge and the badge's countdown up to
 * date. Init stores the item and level and calls the virtual Refresh, which subclasses extend.
 * Start subscribes to override and purchase messages, which also trigger Refresh, and OnDestroy
 * drops those subscriptions. RefreshSale finds the earliest end among the item's price patches and
 * turns it into seconds, which Update counts down every frame.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BaseItemPlate : UIElement,Message.ISubscriber,MessageIAPPurchaised.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		public int CellWidth;
		public BadgeVisualWithTimer Badge;
		protected int _level;
		protected bool _isOnSale;
		protected bool _isWithBadge;
		private double _timerSeconds;
        
		public StoreItemRef Item { get; private set; }
     
		public virtual void Selected(bool isSelected)
		{
		}

		public virtual void Init(StoreItemRef itemRef, int level)
		{
			Item = itemRef;
			_level = level;
			Refresh();
		}

		public void OnOverrideChanged()
		{
			Refresh();
		}

		public void OnIAPPurchaised()
		{
			Refresh();
		}

		public virtual void Refresh()
		{
		    RefreshSale();
		}

	    public virtual void RefreshSale()
	    {
	        // -1 means there is no countdown. Update only ticks positive values, so the timer
	        // stays idle unless a patch is found below.
	        _timerSeconds = -1;

	        _isOnSale = Env.play.IsOnSale(Item);
	        _isWithBadge = Env.play.IsWithItemBadge(Item);
			if(Badge == null)
			{
				return;
			}

			if(!_isOnSale && !_isWithBadge)
			{
				Badge.Refresh(null, null, null);
				return;
			}

			string lid = Item.Get_lid_badge_text(); 
			string text = string.IsNullOrEmpty(lid) ? string.Empty : Strings.GetStringFormat(lid, Item.Get_sale_percent());
            string backColor = Item.Get_badge_color();
	        string textColor = Item.Get_badge_text_color();
            Badge.Refresh(text, backColor, textColor);

			// MaxValue serves as a sentinel, and each patch found narrows it to the earliest end.
			// For example, an SC patch ending in 3 days and an HC patch ending in 1 day leave the
			// HC end.
			DateTime maxDate = DateTime.MaxValue;
			var ongoingPatch = Env.play.reference.GetPatchForProperty(Item.id, "new_price_SC");
			if(ongoingPatch != null)
			{
				maxDate = ongoingPatch.timeRange.end;
			}

			ongoingPatch = Env.play.reference.GetPatchForProperty(Item.id, "new_price_HC");
			if(ongoingPatch != null)
			{
				maxDate = LangUtils.GetEarliestDateTime(maxDate, ongoingPatch.timeRange.end);
			}

			ongoingPatch = Env.play.reference.GetPatchForProperty(Item.id, "new_price_TC");
			if (ongoingPatch != null)
			{
				maxDate = LangUtils.GetEarliestDateTime(maxDate, ongoingPatch.timeRange.end);
			}

			bool hasPatch = maxDate != DateTime.MaxValue;
			if (hasPatch)
			{
				// Adds the overrides delta to the patch end before subtracting the server's
				// current time. An end already in the past gives a non-positive count, which
				// Update ignores.
				var time = maxDate + Env.overrides.Delta - Env.serverTime.UtcNow;
				_timerSeconds = time.TotalSeconds;
			}
			Badge.Timer.gameObject.SetActive(hasPatch);
	    }

		protected virtual void Start()
		{
		    GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
		}

		protected virtual void Update()
		{
			if(Badge != null && Badge.Timer.gameObject.activeInHierarchy && _timerSeconds > 0)
			{
				_timerSeconds -= Time.deltaTime;
				Badge.UpdateTimer((int)_timerSeconds);
			}
		}
        
		protected virtual void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
