/*
 * Player level entry with index, experience, health, a reward and PVP find prices; CacheReference
 * turns these into a RewardRef and a list of ints.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class PlayerLevelRef : EntityRef
	{
		public int level_index;
		public int level_experience;
		public int level_health;
		public string level_reward_id;
		public List<string> pvp_find_prices;
		public List<int> pvp_find_prices_int;

		public RewardRef level_reward;

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);

			// The exact text "none" means no reward; Equals is case-sensitive, so "None" is looked
			// up as an id.
			if (level_reward_id.Equals("none"))
				level_reward = null;
			else
				level_reward = reference.Get<RewardRef>(level_reward_id);

			pvp_find_prices_int = new List<int>();
			// Each price must parse as an int, so ["5","10"] gives [5, 10].
			pvp_find_prices.ForEach(p => pvp_find_prices_int.Add(int.Parse(p)));
		}
	}
}
