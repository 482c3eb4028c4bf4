/*
 * Upgrade to 0.4.1 returns the state untouched, so passing through this version only advances the
 * version stamp.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_0_4_1 : IGameVersionConverter
    {
        public GameState Convert( GameState gameState, IReference reference )
        {
            return gameState;
        }
    }
}
