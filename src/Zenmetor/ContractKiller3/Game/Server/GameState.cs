/*
 * Root of a player's saved game, bundling the inventory, player, settings, tutorial, brag, duel
 * and achievement data with counters and timestamps. Field initializers give a fresh object
 * non-null members, GameStateFactory replaces several of them, and null members found later are
 * filled by CheckAndFixNullValues and by the achievements accessor in PlayRulesAchievements.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class GameState
	{
		public string version = "2.0.0";
		
		public string nickname;
		public bool nicknameChanged;

		public List<RevengedMailData> RevengedMails = new List<RevengedMailData>();

		public int pvpWinPoints;

		public InventoryData Inventory = new InventoryData();
		public PlayerData PlayerData = new PlayerData();

		public GameSettingsData gameSettingsData = new GameSettingsData();
		public BragData BragData = new BragData();

		public int AP;
		public int bracketEventPoints;
		public int consecutiveWins;
		public int consecutivePvpFinds;
		public DateTime lastRequestTime;

		/// <summary>
		/// Timed entries keyed by id; the VIP event code stores the running event here together
		/// with its end time.
		/// </summary>
		public List<WatchdogItem> WatchdogItems = new List<WatchdogItem>();
		public string ActiveMissionID;
		public string LastPlayedMissionID;

		public TutorialData TutorialData = new TutorialData();

		public bool RatedOrDenied;

		public DuelData ActiveDuelData;
		public bool IsDuelAllIn;
		
		public List<string> doubleRewardCVAMissions = new List<string>();
		public bool isFullEngergyCVAViewed;

		public int LoseCount;
		public bool DroneTutorialCompleted;

		public int LostDronesCount;
		public int LostDronesRebateTC;

		public int pvpRating;

		public AchievementsData AchievementsData = new AchievementsData();
	}
}
