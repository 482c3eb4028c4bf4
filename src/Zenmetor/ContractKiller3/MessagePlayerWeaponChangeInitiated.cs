/*
 * Relays a WeaponType from the Model namespace, rather than a PlayerWeapon instance, to
 * OnPlayerWeaponChangeInitiated subscribers, so they learn only the requested kind of weapon.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerWeaponChangeInitiated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponChangeInitiated (WeaponType weaponType);
		}
		
		public void Send (WeaponType weaponType)
		{
			SendAll ((Message.ISubscriber m) => (m as ISubscriber).OnPlayerWeaponChangeInitiated(weaponType));
		}
	}
}
