/*
 * Message whose Send has SendAll's callback pass the item id string to OnWatchdogItemExpired on
 * subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageWatchdogItemExpired: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnWatchdogItemExpired(string itemId);
		}
		
		public void Send(string itemId)
		{
			SendAll(m => (m as ISubscriber).OnWatchdogItemExpired(itemId));
		}
	}
}
