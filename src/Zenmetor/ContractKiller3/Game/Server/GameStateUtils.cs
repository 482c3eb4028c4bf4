/*
 * Shared helpers for game state: one adds and equips a weapon after checking that it exists in the
 * reference, and one replaces null members of a loaded state with empty ones.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class GameStateUtils
	{
		public static void AddAndEquipWeapon(IReference reference, InventoryData inventory, string weaponId)
		{
			PlayerWeaponRef weaponRef = reference.Find<PlayerWeaponRef>(weaponId);
			Assertion.Check(weaponRef != null, "Cannot find initial weapon with id = \"{0}\"", weaponId);

			inventory.AddWeapon(weaponId);
			inventory.EquipWeapon(weaponId);
		}
		
		public static void CheckAndFixNullValues(this GameState state)
		{
			if (state.BragData == null)
			{
				state.BragData = new BragData();
			}
			// Assumes PlayerData itself is non-null here.
			if (state.PlayerData.PendingVIPEventRewards == null)
			{
				state.PlayerData.PendingVIPEventRewards = new List<string>();
			}
		}
	}
}
