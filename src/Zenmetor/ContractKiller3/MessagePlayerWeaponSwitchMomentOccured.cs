
/*
 * Argument-free notification that calls OnPlayerWeaponSwitchMomentOccured through a callback
 * handed to SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerWeaponSwitchMomentOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponSwitchMomentOccured();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerWeaponSwitchMomentOccured());
		}
	}
}
