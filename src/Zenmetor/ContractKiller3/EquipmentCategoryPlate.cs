/*
 * Store category plate. Start resolves the category from the inspector-set id and places its icon
 * under IconParent. It then shows a badge taken from the category's badge store item, and that
 * badge is refreshed again on each override-changed message.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EquipmentCategoryPlate : MonoBehaviour , Message.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		public string CategoryRefId;
		public BadgeVisual Badge;

		public Transform IconParent;

		private CategoryRef _category;

		public void OnOverrideChanged()
		{
			RefreshSale();
		}

		private void RefreshSale()
		{
			// If the category has no badge item, the badge is hidden.
			StoreItemRef redirect = Env.play.GetStoreItemWithCategoryBadgeInCategory(_category);
			if( redirect != null )
			{
				Badge.Refresh(Strings.GetString(redirect.Get_lid_category_badge_text()), redirect.Get_category_badge_color(), redirect.Get_category_badge_text_color());
				Badge.gameObject.SetActive(true);
			}
			else
			{
				Badge.gameObject.SetActive(false);
			}
		}

		public virtual void Start()
		{
			_category = Env.play.reference.Get<CategoryRef>(CategoryRefId);
			// Subscribing only after _category is set means the message handler always has a
			// category to look up.
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);

			// Icons.
			GameObject categoryIcon = Utils.LoadAndInstantiate(_category.icon_path);
			Utils.PlaceUnderAndApplyLayer(categoryIcon, IconParent);

			RefreshSale();
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
