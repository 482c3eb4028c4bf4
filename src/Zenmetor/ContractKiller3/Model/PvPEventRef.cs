/*
 * PVP event entry with AP per win as strings, AP for a loss, rules and title ids, and reward ids.
 * CacheReference resolves the rewards, parses ap_win into ap_win_int and sorts rewards the same
 * way the bracket entry does.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class PVPEventRef: EntityRef, ILocRef
	{
		public enum EventType
		{
			PVPEvent = 0,
			PVPBracketEvent = 1
		}
		public List<string>										ap_win;
		public List<int>										ap_win_int;
		public int												ap_lose;
		public List<string>										reward_ids;

		public EventType eventType;
		public string lid { get; set; }
		public string rules_prefab;
		public string lid_rules_title;
		public List<PVPEventRewardRef>							rewards = new List<PVPEventRewardRef>();

		public override void CacheReference(IReference ireference)
		{
			base.CacheReference(ireference);

			// A null reward_ids list is skipped, leaving rewards empty.
			if(reward_ids != null)
			{
				foreach (string rewardId in reward_ids)
				{
					var reward = ireference.Find<PVPEventRewardRef>(rewardId);
					Assertion.Check(reward != null);
					rewards.Add(reward);
				}
			}
			ap_win_int = new List<int>();
			if (ap_win != null)
			{
				// ["10","20"] gives [10, 20]; a non-number makes int.Parse throw.
				ap_win.ForEach(ap => ap_win_int.Add(int.Parse(ap)));
			}

			// Higher score first; among zero-score rewards, lower place_from first.
			rewards.Sort((x, y) => x.score < y.score ? 1 : x.score == 0 && y.score == 0 && x.place_from > y.place_from ? 1 : -1);
		}
	}
	/// <summary>
	/// Reward with a score, a place range, a progress value and event tags; score and place_from
	/// drive the sort order.
	/// </summary>
	public class PVPEventRewardRef : RewardRef
	{
		public long score;
		public long place_from;
		public long place_to;
		public float progress;
		public List<string> event_tags = new List<string>();
	}
}
