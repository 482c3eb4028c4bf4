/*
 * Paired messages for a consumable icon in a numbered slot: hiding passes only the slot, showing
 * passes the slot and the CountableItem type. Subscribers register with each message separately.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MessageConsumableIconHide : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnConsumableIconHide(int slot);
		}
		
		public void Send(int slot)
		{
			SendAll((m)=> {
				(m as ISubscriber).OnConsumableIconHide(slot);
			});
		}
	}

	public class MessageConsumableIconShow : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnConsumableIconShow(int slot, CountableItem.Type type);
		}
		
		public void Send(int slot, CountableItem.Type type)
		{
			SendAll((m)=> {
				(m as ISubscriber).OnConsumableIconShow(slot, type);
			});
		}
	}
}
