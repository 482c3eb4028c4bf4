/*
 * Relays the new PlayerWeapon instance to OnPlayerWeaponChangeStarted; the Model namespace is
 * imported here even though the shown code names no type from it.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerWeaponChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponChangeStarted(PlayerWeapon newWeapon);
		}
		
		public void Send(PlayerWeapon newWeapon)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerWeaponChangeStarted(newWeapon));
		}
	}
}
