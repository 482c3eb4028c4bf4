/*
 * Chooses an opponent's strongest owned weapon of a given type. The candidates are reference
 * weapons of that type whose id appears in the weapons list. Each candidate's power is its base
 * power plus the power of its matching upgrades from the upgrades list. The highest total is
 * returned through power, together with its weapon.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public static class OpponentDataUtils
	{
		public static PlayerWeaponRef GetSniperRifle(IReference reference, List<string> weapons, List<string> upgrades, out int power)
		{
			return GetWeaponOfType(WeaponType.Sniper, reference, weapons, upgrades, out power);
		}
		
		public static PlayerWeaponRef GetAssaultRifle(IReference reference, List<string> weapons, List<string> upgrades, out int power)
		{
			return GetWeaponOfType(WeaponType.Assault, reference, weapons, upgrades, out power);
		}
		
		public static PlayerWeaponRef GetWeaponOfType(WeaponType type, IReference reference, List<string> weapons, List<string> upgrades, out int power)
		{
			power = 0;
			
			PlayerWeaponRef ret = null;
			
			// A null weapons list gives null and a power of 0.
			if(weapons != null)
			{
				List<PlayerWeaponRef> weaponsOfType = reference.GetAll<PlayerWeaponRef>().FindAll(w => w.type == type && weapons.Contains(w.id));
				
				foreach(PlayerWeaponRef weapon in weaponsOfType)
				{
					List<WeaponUpgradeRef> weaponUpgrades = InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(Env.play.reference, upgrades, weapon.id);
					
					int localPower = weapon.power;
					
					foreach(UpgradeRef upgrade in weaponUpgrades)
					{
						localPower += upgrade.power;
					}
					
					// Strictly greater keeps the first of equal totals, and a total of 0 or less
					// is never picked. Example: base 5 with no upgrades against base 3 with a +4
					// upgrade returns the second weapon, with power 7.
					if (localPower > power)
					{
						power = localPower;
						ret = weapon;
					}
				}
			}
			
			return ret;
		}
	}
}
