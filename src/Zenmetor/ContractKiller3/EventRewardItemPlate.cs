/*
 * Extends the consumable reward plate with weapon and early unlock rewards. Init redoes the
 * lookups instead of calling the base. It picks the first matching kind in the order weapon, early
 * unlock, league, other. It then sets the size groups and shows either the weapon group or the
 * item group.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class EventRewardItemPlate : EventRewardConsumableItemPlate
	{
		public UnityEngine.GameObject WeaponGroup;
		public LabelLocalization WeaponPower;
		public LabelLocalization WeaponInfo;
		public ItemStarsPlate StarsPlate;
		public UnityEngine.GameObject ItemGroup;

		public override void Init(string id, bool single, bool grand)
		{
			StoreItemRef storeItem = Env.play.reference.Get<StoreItemRef>(id);
			EntityRef item = Env.play.reference.Get<EntityRef>(storeItem.Get_item_id());

			PlayerWeaponRef weapon = item as PlayerWeaponRef;
			
			bool isWeapon = weapon != null;
			if (isWeapon)
			{
				InitIcon(storeItem);
				InitWeapon(weapon);
			}
			else if (item is EarlyUnlockItemRef)
			{
				InitEarlyUnlockItem(storeItem, item as EarlyUnlockItemRef);
			}
			else if (item is PVPEventLeagueRef)
			{
				InitPVPEventLeagueItem(item as PVPEventLeagueRef);
			}
			else
			{
				InitIcon(storeItem);
				InitConsumable(storeItem, item);
			}

			InitSpecific(single, grand);

			// Only weapons use WeaponGroup; every other kind, league and early unlock included,
			// shows ItemGroup.
			WeaponGroup.SetActive(isWeapon);
			ItemGroup.SetActive(!isWeapon);
		}

		void InitWeapon(PlayerWeaponRef weapon)
		{
			if (WeaponInfo != null)
			{
				var weaponName = Strings.GetString(weapon.lid);
				var weaponType = Strings.GetString(Env.play.GetWeaponTypeLid(weapon.type));

				WeaponInfo.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_INFO", weaponName, weaponType);
			}
			if (WeaponPower != null)
			{
				int power = Env.play.GetShownPower(weapon);
				WeaponPower.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_POWER_DIGIT", power);
			}
			if (StarsPlate != null)
			{
				StarsPlate.SetCount(weapon);
			}
		}
		
		void InitEarlyUnlockItem(StoreItemRef storeItem, EarlyUnlockItemRef item)
		{
			Icon.Init(storeItem);
			if (Name != null)
			{
				var itemName = Strings.GetString(storeItem.Get_lid());
				Name.nonLocalizedText = itemName;
			}
			if (Amount != null)
			{
				// The amount label shows the episode name of the chapter this item unlocks early.
				ChapterRef chapter = Env.play.reference.Find<ChapterRef>(item.chapter_id);
				var episode = Strings.GetString(chapter.lid_episode);
				Amount.nonLocalizedText = episode;
			}

		}
	}
}
