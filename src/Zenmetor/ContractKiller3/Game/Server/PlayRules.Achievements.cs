/*
 * Connects achievement events to the saved state: a null AchievementsData is replaced with an
 * empty one when accessed, and each event string goes to the Update of the progress entry for its
 * type, which is created on first use.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class PlayRulesAchievements
	{
		public static void ProcessAchievement(PlayRules rules, AchievementRef.Type achievementType, string achievementData)
		{
			var achievement = GetAchievementsData(rules).GetOrCreateProgress(achievementType);
			achievement.Update(achievementData);
		}	

		public static void ResetAchievements(PlayRules rules)
		{
			GetAchievementsData(rules).ResetAll();
		}

		private static AchievementsData GetAchievementsData(PlayRules rules)
		{
			if (rules.gameState.AchievementsData == null)
			{
				rules.gameState.AchievementsData = new AchievementsData();
			}
			return rules.gameState.AchievementsData;
		}
	}
}
