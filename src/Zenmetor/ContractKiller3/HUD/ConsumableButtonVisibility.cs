/*
 * Shows or hides this button's object in response to consumable icon messages for its slot.
 * Showing also requires the item type to match, and hiding needs only the slot. Subscriptions are
 * made in Start, so the object must be active once before it can react. Deactivating it does not
 * unsubscribe, which lets a later show message turn it back on.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	[RequireComponent(typeof(ButtonHandler))]
	public class ConsumableButtonVisibility : MonoBehaviour, MessageConsumableIconShow.ISubscriber, MessageConsumableIconHide.ISubscriber
	{
		public int Slot;
		public CountableItem.Type Type;
		
		private void Start()
		{
			GameMessenger.Get<MessageConsumableIconShow>().Subscribe(this);
			GameMessenger.Get<MessageConsumableIconHide>().Subscribe(this);
		}
		private void OnDestroy()
		{
			GameMessenger.Get<MessageConsumableIconShow>().Unsubscribe(this);
			GameMessenger.Get<MessageConsumableIconHide>().Unsubscribe(this);
		}

		public void OnConsumableIconShow(int slot, CountableItem.Type type)
		{
			// While a tutorial runs, a TutorialElement on this object that is marked not visible
			// blocks showing.
			if (TutorialProps.InProgress)
			{
				TutorialElement tutorElem = gameObject.GetComponent<TutorialElement>();
				if (tutorElem != null && !tutorElem.Visible)
					return;
			}

			if (Slot == slot && Type == type)
			{
				gameObject.SetActive(true);
			}
		}

		public void OnConsumableIconHide(int slot)
		{
			// Hiding ignores the item type, so any item in this slot hides the button.
			if (Slot == slot && gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
