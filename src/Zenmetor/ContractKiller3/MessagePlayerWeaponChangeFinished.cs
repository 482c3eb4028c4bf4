
/*
 * Passes the PlayerWeapon from Send to OnPlayerWeaponChangeFinished subscribers through a SendAll
 * callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerWeaponChangeFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponChangeFinished(PlayerWeapon weapon);
		}
		
		public void Send(PlayerWeapon weapon)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerWeaponChangeFinished(weapon));
		}
	}
}
