/*
 * Holds an armor item's id and its accumulated damage; Reset clears only the damage.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class ArmorData
	{
		public string Id;
		public float SufferedDamage;

		public ArmorData()
		{
		}

		public void Reset()
		{
			SufferedDamage = 0;
		}
	}
}
