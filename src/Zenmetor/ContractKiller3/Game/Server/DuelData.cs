/*
 * Serializable duel setup. It holds opponent and mail ids, a room set id, a tcReward amount, and
 * two DuelResultData records, one for each side.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class DuelData
	{
		public string opponentId;
		public string revengeMailId;
		public string opponentRoomSetId;
		public int tcReward;
		public DuelResultData resultSelf;
		public DuelResultData resultOpponent;
	}

	[Serializable]
	public class DuelResultData
	{
		public int victoryPointsOnWin;
		public int victoryPointsOnLose;
		public int experienceLose;
		public int experienceWin;
		public int eventRatingRewardWin;
		public int eventRatingRewardLose;
		public int tcVaultRewardWin;
		public int tcVaultRewardLose;
		public int tcSupplyRewardWin;
		public int tcSupplyRewardLose;
	}
}
