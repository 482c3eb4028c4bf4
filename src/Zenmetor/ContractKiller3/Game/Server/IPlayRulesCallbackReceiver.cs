/*
 * Receives notifications from the play rules when items are added or equipped and when a currency
 * amount changes.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface IPlayRulesCallbackReceiver
	{
		void OnAddWeapon(string itemId);
		void OnAddCountable(string itemId);
		void OnEquipItem(string itemId);
		void OnCurrencyAmountChanged(CountableItem.Type currency, int newAmount);
		void OnAddWatchdogItem(string itemId);
	}
}
