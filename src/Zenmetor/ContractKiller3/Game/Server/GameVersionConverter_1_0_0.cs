/*
 * Upgrades to 1.0.0 by replacing a save whose tutorial is unfinished or unreadable with a fresh
 * initial state built from the reference. Any other state passes through unchanged.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_1_0_0 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            if (GameVersionUtils.TutorialIsInProgressOrInUnknownState(gameState))
            {
                return GameStateFactory.CreateInitial(reference);
            }

            return gameState;
        }
    }
}
