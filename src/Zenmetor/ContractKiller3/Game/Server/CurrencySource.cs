/*
 * Where a currency change came from, such as play, purchase or conversion.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public enum CurrencySource
	{
		GAME,
		GAME_STORE,
		IAP,
		SUPPLY,
		STEAL_VAULT,
		STEAL_SUPPLY,
		CONVERSION,
		VIDEOADS,
		CVA_MISSION_DOUBLE_REWARD,
		CHEAT
	}
}
