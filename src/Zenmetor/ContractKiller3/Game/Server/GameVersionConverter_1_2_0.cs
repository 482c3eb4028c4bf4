/*
 * Upgrade to 1.2.0 leaves the state unchanged, so only the version stamp advances.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class GameVersionConverter_1_2_0 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            return gameState;
        }
    }
}
