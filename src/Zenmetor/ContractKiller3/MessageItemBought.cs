
/*
 * Relays two strings, an item id and a currency, to OnItemBought subscribers, in that argument
 * order.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageItemBought : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemBought(string itemId, string currency);
		}

		public void Send(string itemId, string currency)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnItemBought(itemId, currency));
		}
	}
}
