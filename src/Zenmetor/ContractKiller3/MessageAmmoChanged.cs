/*
 * Forwards a weapon with its current ammo and capacity, unchanged and in the same order, to each
 * subscriber's OnAmmoChanged.
 */
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	public class MessageAmmoChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAmmoChanged(IAmmoWeapon weapon, int ammo, int ammoCapacity);
		}

		public void Send(IAmmoWeapon weapon, int ammo, int ammoCapacity)
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnAmmoChanged(weapon, ammo, ammoCapacity);
			});
		}
	}
}
