/*
 * Shows whether a shield is active by asking the watchdog for an item of shield type. It asks at
 * start and again whenever any item is added, and it clears the status when the tracked item
 * expires. The subscriptions made in Start are dropped in OnDestroy.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class ShieldPlate : UnityEngine.MonoBehaviour, Message.ISubscriber, MessageWatchdogItemAdded.ISubscriber, MessageWatchdogItemExpired.ISubscriber
	{
		public LabelLocalization Status;
		public WatchdogTimerPlate Timer;

		WatchdogItem _item;
		
		void Start()
		{
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemAdded>().Subscribe(this);
			UpdateFromWatchdog();
		}

		void OnDestroy() 
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
		
		public void OnWatchdogItemExpired(string itemId)
		{
			// check the itemId just in case
			if (_item != null && _item.Id.Equals(itemId))
			{
				SetItemPresence(false);
			}
		}

		public void OnWatchdogItemAdded(string itemId)
		{
			// Any added item triggers a fresh lookup, since the added id itself is not checked.
			UpdateFromWatchdog();
		}
		
		void UpdateFromWatchdog()
		{
			_item = Env.watchdog.GetItemOfType(typeof(ShieldRef));
			bool shieldIsOn = (_item != null);
			if (shieldIsOn)
			{
				Timer.Init(_item);
			}
			
			SetItemPresence(shieldIsOn);
		}
		
		void SetItemPresence(bool enabled)
		{
			Status.nonLocalizedText = enabled ? "Shield is ON" : "Shield is OFF";
		}
	}
}
