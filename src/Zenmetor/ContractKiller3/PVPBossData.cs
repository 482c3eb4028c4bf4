/*
 * Holds a boss's health and its array of mind names, both set through the constructor. The array
 * reference is stored as passed.
 */
namespace Zenmetor.ContractKiller3
{
	using UnityEngine;
	
	public class PVPBossData
	{
		public float health;
		public string [] boss_minds;

		public PVPBossData (float health, string[] boss_minds)
		{
			this.health = health;
			this.boss_minds = boss_minds;
		}
	}
}
