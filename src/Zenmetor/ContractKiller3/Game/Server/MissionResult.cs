/*
 * Collects one mission's outcome: the win flag, the armor damage taken and a per-item count of
 * consumed items.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class MissionResult
	{
		public class Consumable
		{
			public string id;
			public int count;
		}

		public bool win; // Result of the battle
		public float armorSufferedDamage; // Sustained damage, that had an effect on armor
		public List<Consumable> consumables = new List<Consumable>();

		/// <summary>
		/// Searches for the entry with an exact id match and adds one to its count. If no entry
		/// exists, it appends one starting at 0. For example, consuming "a", "b", "a" gives a=2 and
		/// b=1.
		/// </summary>
		public void ItemConsumed(string itemId)
		{
			Consumable consumable = consumables.Find((m) => { return m.id.Equals(itemId); });
			if (consumable == null)
			{
				consumable = new Consumable { id = itemId };
				consumables.Add(consumable);
			}
			consumable.count++;
		}
	}
}
