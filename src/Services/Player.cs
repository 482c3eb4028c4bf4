/*
 * Keeps one weapon descriptor for each weapon item listed by the rules. Each descriptor is built
 * from the inventory's upgrades for that weapon, and later upgrades are added as purchase messages
 * arrive. Init must run first, because it fills the list and then subscribes; ShutDown
 * unsubscribes. Restart and ClearWeapons empty the list so that a later Init passes its empty-list
 * check.
 */
namespace Services
{
	using System.Collections.Generic;
	using Zenmetor.ContractKiller3;
	using static Zenmetor.ContractKiller3.Message;
	using Zenmetor.ContractKiller3.Model;

	public class Player : Service, ISubscriber, MessageWeaponUpgradeBought.ISubscriber
	{
		public Player()
		{
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.Player");
			}
		}

		public PlayerWeaponDescriptor GetWeapon(string weaponId)
		{
			// Linear search by id. When nothing matches, the assertion reports the id and the Find
			// result, null in that case, is still returned.
			PlayerWeaponDescriptor weapon = _weapons.Find(w => w.id.Equals(weaponId));
			Assertion.Check(weapon != null, "Cannot find PlayerWeaponDescriptor for passed weaponId = {0}", weaponId);
			return weapon;
		}

		public void AddWeapon(IReference reference, WeaponRef weapon)
		{
			Assertion.Check(weapon != null, "Error passed weapon == null");
			// Upgrades are filtered by weapon id from the global game state's inventory, not from
			// the state passed to Init.
			List<WeaponUpgradeRef> refs = InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(reference, Env.play.rules.gameState.Inventory.GetWeaponUpgrades(), weapon.id);
			_weapons.Add(new PlayerWeaponDescriptor(weapon.id, refs));
			LoggerSingleton<Logger>.Info("WeaponDescriptor for {0} added to Player.Weapons", weapon.id);
		}

		public void Restart()
		{
			ClearWeapons();
		}

		public void ClearWeapons()
		{
			_weapons.Clear();
		}

		public void ClearUpgrades () 
		{
			foreach (PlayerWeaponDescriptor descriptors in _weapons)
			{
				descriptors.RemoveUpgrades();
			}
		}

		public void Init(IReference reference, Zenmetor.ContractKiller3.Game.Server.GameState state)
		{
			// Weapons are built before subscribing, so no upgrade message is handled while the
			// list is still empty.
			InitWeapons(reference, state);
			GameMessenger.Get<MessageWeaponUpgradeBought>().Subscribe(this);
		}

		public override void ShutDown()
		{
			GameMessenger.Get<MessageWeaponUpgradeBought>().Unsubscribe(this);
		}

		public void OnWeaponUpgradeBought(WeaponUpgradeRef upRef)
		{
            // Matches the upgrade's upgradable_item_id against descriptor ids; each purchase is
            // added to the first descriptor that matches.
            _weapons.Find(wep => wep.id == upRef.upgradable_item_id).AddUpgrade(upRef);
        }

		private void InitWeapons(IReference reference, Zenmetor.ContractKiller3.Game.Server.GameState state)
		{
			// Requires an empty list, so a second Init without ClearWeapons or Restart in between
			// trips this check.
			Assertion.Check(_weapons.Count == 0);
			foreach (WeaponRef weapon in Env.play.rules.GetWeaponItems())
			{
				AddWeapon(reference, weapon);
			}
		}

		private List<PlayerWeaponDescriptor> _weapons = new List<PlayerWeaponDescriptor>();
	}
}
