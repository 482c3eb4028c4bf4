/*
 * Serializable opponent profile: id, name, level, victory points, a base unit set with its
 * upgrades, a drone id, and weapon and weapon-upgrade id lists.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class OpponentBase
	{
		public string UnitSetId;
		public List<string> Upgrades;
	}

	[Serializable]
	public class OpponentStats
	{
		public string id;
		public string name;
		public int level;
		public int victoryPoints;
		public OpponentBase baseData;
		public string drone;
		public List<string> weapons;
		public List<string> weaponUpgrades;
	}
}
