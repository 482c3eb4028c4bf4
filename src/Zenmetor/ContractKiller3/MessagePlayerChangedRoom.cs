
/*
 * Passes the newly entered Room from Send to OnPlayerChangedRoom subscribers through SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerChangedRoom : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerChangedRoom(Room newRoom);
		}
		
		public void Send(Room newRoom)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerChangedRoom(newRoom));
		}
	}
}
