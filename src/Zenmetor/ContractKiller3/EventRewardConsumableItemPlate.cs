/*
 * Fills one event reward slot from a store item id. It looks up the store item, then the entity it
 * sells. A league entity gets its own icon and name, while anything else gets the store icon, name
 * and amount. InitSpecific then shows the background matching the slot size and reward kind, and
 * subclasses reuse these protected steps.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class EventRewardConsumableItemPlate : UnityEngine.MonoBehaviour
	{
		public StoreItemIcon Icon;
		public LabelLocalization Name;
		public LabelLocalization Amount;

		public UnityEngine.GameObject LargeGrand;
		public UnityEngine.GameObject LargeRegular;

		public UnityEngine.GameObject SmallGrand;
		public UnityEngine.GameObject SmallRegular;

		public float ItemScale = 1.0f;

		public virtual void Init(string id, bool single, bool grand)
		{
			StoreItemRef storeItem = Env.play.reference.Get<StoreItemRef>(id);
			// The store item must be found first, because its entity id is only known from it.
			EntityRef item = Env.play.reference.Get<EntityRef>(storeItem.Get_item_id());

			if (item is PVPEventLeagueRef)
			{
				InitPVPEventLeagueItem(item as PVPEventLeagueRef);
			}
			else
			{
				InitIcon(storeItem);
				InitConsumable(storeItem, item);
			}
			InitSpecific(single, grand);
		}

		protected void InitIcon(StoreItemRef storeItem)
		{
			Icon.Init(storeItem);
			// ItemScale lets a prefab enlarge or shrink the icon; 1 keeps its size.
			Icon.transform.localScale = UnityEngine.Vector3.one * ItemScale;
		}

		protected void InitConsumable(StoreItemRef storeItem, EntityRef item)
		{
			if (Name != null)
			{
				var itemName = Strings.GetString(storeItem.Get_lid());
				Name.nonLocalizedText = itemName;
			}
			if (Amount != null)
			{
				ArmorRef armorItem = item as ArmorRef;
				if (armorItem != null)
				{
					// Armor shows its damage reduction as a percentage, so 0.25 becomes 25. Other
					// items show their count, as X 1,000.
					Amount.nonLocalizedText = Strings.GetParticularStringFormat("Cyan", "LID_ARMOR_DAMAGE", armorItem.damage_reduction * 100f);
				}
				else
				{
					Amount.nonLocalizedText = "X " + storeItem.amount.ToString("n0");
				}
			}
		}
		
		protected void InitPVPEventLeagueItem(PVPEventLeagueRef item)
		{
			Icon.Init(item.icon_path);
			if (Name != null)
			{
				Name.nonLocalizedText = string.Empty;
			}
			
			if (Amount != null)
			{
				Amount.nonLocalizedText = Strings.GetString(item.lid);
			}
		}

		/// <summary>
		/// Exactly one of the assigned groups ends up active. Single and grand picks LargeGrand,
		/// while neither picks SmallRegular.
		/// </summary>
		protected void InitSpecific(bool single, bool grand)
		{
			if (LargeGrand != null)
			{
				LargeGrand.SetActive(single && grand);
			}
			if (LargeRegular != null)
			{
				LargeRegular.SetActive(single && !grand);
			}

			if (SmallGrand != null)
			{
				SmallGrand.SetActive(!single && grand);
			}
			if (SmallRegular != null)
			{
				SmallRegular.SetActive(!single && !grand);
			}
		}
	}
}
