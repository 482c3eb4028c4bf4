
/*
 * Passes the Room argument of Send into a callback that SendAll applies to OnDoorClosed
 * subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageDoorClosed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDoorClosed(Room room);
		}
		
		public void Send(Room room)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnDoorClosed(room));
		}
	}
}
