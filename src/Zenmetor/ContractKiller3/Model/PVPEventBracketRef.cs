/*
 * PVP event bracket entry with entry thresholds, parent and special event ids, a league id, and
 * reward ids resolved into rewards during CacheReference.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class PVPEventBracketRef : EntityRef
	{
		public int												minVP;
		public float											minSpentMoney;
		public int												minAPInParentEvent;
		public string											parentEventID;
		public string											specialEventID;
		public string											leagueId;
		public List<string>										reward_ids;

		public List<PVPEventRewardRef>							rewards = new List<PVPEventRewardRef>();
		
		public override void CacheReference(IReference ireference)
		{
			base.CacheReference(ireference);

			// Each reward id must name a PVPEventRewardRef, and rewards are added in list order
			// before sorting.
			foreach (string rewardId in reward_ids)
			{
				var reward = ireference.Find<PVPEventRewardRef>(rewardId);
				Assertion.Check(reward != null, "Can't find reward with id = " + rewardId + " for bracket " + id);
				rewards.Add(reward);
			}
			// Higher score comes first; when both scores are zero, lower place_from comes first,
			// so places 1 and 11 sort as 1, then 11.
			rewards.Sort((x, y) => x.score < y.score ? 1 : x.score == 0 && y.score == 0 && x.place_from > y.place_from ? 1 : -1);
		}
	}
}
