/*
 * Message whose Send has SendAll's callback pass the item id string to OnWatchdogItemAdded on
 * subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageWatchdogItemAdded: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnWatchdogItemAdded(string itemId);
		}
		
		public void Send(string itemId)
		{
			SendAll(m => (m as ISubscriber).OnWatchdogItemAdded(itemId));
		}
	}
}
