
/*
 * Passes the Room from Send to OnRoomActivated on each subscriber reached through a SendAll
 * callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageRoomActivated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRoomActivated(Room newRoom);
		}
		
		public void Send(Room newRoom)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnRoomActivated(newRoom));
		}
	}
}
