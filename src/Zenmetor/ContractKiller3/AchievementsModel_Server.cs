/*
 * Hands achievement storage and reset to the play session, and reads progress from its game
 * state's AchievementsData.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsModel_Server : IAchievementsModel
	{
		public AchievementsModel_Server()
		{
		}
		
		public void Store(AchievementRef.Type type, string data)
		{
			Env.play.ProcessAchievement( type, data );
		}
		
		public AchievementProgress GetProgress(AchievementRef.Type type)
		{
			return Env.play.rules.gameState.AchievementsData.GetProgress(type);
		}
		
		public void Reset()
		{
			Env.play.ResetAchievements();
		}
	}
}
