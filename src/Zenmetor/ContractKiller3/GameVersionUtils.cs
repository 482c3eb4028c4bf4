/*
 * Helpers shared by the version converters: a tutorial check that treats any failure as an
 * unfinished tutorial, and a reset of both completed-mission lists.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public static class GameVersionUtils
    {
        public static bool TutorialIsInProgressOrInUnknownState( GameState gameState )
        {
            bool result = false;
            // Any exception, such as a null TutorialData or an unparsable step name, counts as in
            // progress. That makes the calling converters replace the save with a fresh initial
            // state.
            try
            {
                result = gameState.TutorialData.InProgress();
            }
            catch ( Exception )
            {
                result = true;
            }

            return result;
        }

        public static void ClearCompletedMissions( GameState gameState )
        {
            gameState.PlayerData.CompletedMissions.Clear();
            gameState.PlayerData.CompletedMissions_02.Clear();
        }
    }
}
