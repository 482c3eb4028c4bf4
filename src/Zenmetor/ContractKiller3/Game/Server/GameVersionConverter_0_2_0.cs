/*
 * Upgrades to 0.2.0. A save whose tutorial is unfinished or unreadable is replaced by a fresh
 * initial state. Otherwise both completed-mission lists are emptied and the same object is
 * returned.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_0_2_0 : IGameVersionConverter
    {
        public GameState Convert( GameState gameState, IReference reference )
        {
            if(GameVersionUtils.TutorialIsInProgressOrInUnknownState(gameState))
            {
                return GameStateFactory.CreateInitial( reference );
            }

            GameVersionUtils.ClearCompletedMissions(gameState);
            return gameState;
        }
    }
}
