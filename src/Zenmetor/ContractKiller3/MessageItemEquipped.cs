
/*
 * Relays an item id string to OnItemEquipped on subscribers reached through a SendAll callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageItemEquipped : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemEquipped(string itemId);
		}
		
		public void Send(string itemId)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnItemEquipped(itemId));
		}
	}
}
