
/*
 * Passes the Room argument of Send into a callback that SendAll applies to OnDoorOpened
 * subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageDoorOpened : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDoorOpened(Room room);
		}
		
		public void Send(Room room)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnDoorOpened(room));
		}
	}
}
