/*
 * Upgrades to 0.4.0. The active duel's opponent room set is patched before the tutorial check, so
 * that step runs even on saves that are then discarded. For the remaining saves, completed
 * missions are rebuilt from the reference's tutorial mission list, and the active and last-played
 * mission ids are cleared.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_0_4_0 : IGameVersionConverter
    {
        private const string TUTORIAL_MISSIONS_REF = "tutorial_missions";

        public GameState Convert( GameState gameState, IReference reference )
        {
            if(gameState.ActiveDuelData != null)
            {
                // Takes the first BaseRoomSetRef from the reference. Linq First throws if the
                // reference holds none.
                gameState.ActiveDuelData.opponentRoomSetId = reference.GetAll<BaseRoomSetRef>().First().id;
            }

            if(GameVersionUtils.TutorialIsInProgressOrInUnknownState(gameState))
            {
                return GameStateFactory.CreateInitial( reference );
            }

            GameVersionUtils.ClearCompletedMissions(gameState);
            CompleteTutorialMissions(gameState, reference);
            ClearActiveAndLastPlayedMissions(gameState);
            return gameState;
        }

        private void CompleteTutorialMissions(GameState gameState, IReference reference)
        {
            // Reads the GameStateRef stored under the tutorial_missions key. Each of its mission
            // ids becomes a CompletedMissionData entry in CompletedMissions_02. That list was
            // cleared just before, so afterwards it holds exactly these missions.
            GameStateRef stateRef = reference.Get<GameStateRef>(TUTORIAL_MISSIONS_REF);
            foreach(string completedMission in stateRef.GetCompletedMissions())
            {
                gameState.PlayerData.CompletedMissions_02.Add(new CompletedMissionData(completedMission));
            }
        }

        private void ClearActiveAndLastPlayedMissions( GameState gameState )
        {
            gameState.LastPlayedMissionID = null;
            gameState.ActiveMissionID = null;
        }
    }
}
