
/*
 * Relays the id string of an expired item to OnLocalWatchdogItemExpired subscribers through a
 * SendAll callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLocalWatchdogItemExpired : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLocalWatchdogItemExpired(string itemId);
		}
		
		public void Send(string itemId)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnLocalWatchdogItemExpired(itemId));
		}
	}
}
