
/*
 * Passes the Weapon that fired from Send to OnShotOccured subscribers through SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageShotOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnShotOccured(Weapon weapon);
		}

		public void Send(Weapon weapon)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnShotOccured(weapon));
		}
	}
}
