/*
 * Upgrades to 0.3.0. Saves with an unfinished or unreadable tutorial are discarded. Otherwise the
 * supply-collection timer is started and the new win and lose reward fields of any active duel are
 * filled.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_0_3_0 : IGameVersionConverter
    {
        public GameState Convert( GameState gameState, IReference reference )
        {
            if(GameVersionUtils.TutorialIsInProgressOrInUnknownState(gameState))
            {
                return GameStateFactory.CreateInitial( reference );
            }

            // The timer starts at the moment of upgrade, as measured by Env.serverTime.
            gameState.PlayerData.LastTimeOfCollectSupply = Env.serverTime.UtcNow;
            if(gameState.ActiveDuelData != null)
            {
                // Both sides receive the old single tcReward as their vault reward for a win.
                // Every supply reward and every lose reward is zeroed, so only a win pays out.
                gameState.ActiveDuelData.resultSelf.tcVaultRewardWin = gameState.ActiveDuelData.tcReward;
                gameState.ActiveDuelData.resultSelf.tcSupplyRewardWin = 0;

                gameState.ActiveDuelData.resultSelf.tcVaultRewardLose =0;
                gameState.ActiveDuelData.resultSelf.tcSupplyRewardLose =0;


                gameState.ActiveDuelData.resultOpponent.tcVaultRewardWin = gameState.ActiveDuelData.tcReward;
                gameState.ActiveDuelData.resultOpponent.tcSupplyRewardWin = 0;

                gameState.ActiveDuelData.resultOpponent.tcVaultRewardLose =0;
                gameState.ActiveDuelData.resultOpponent.tcSupplyRewardLose =0;
            }

            return gameState;
        }
    }
}
