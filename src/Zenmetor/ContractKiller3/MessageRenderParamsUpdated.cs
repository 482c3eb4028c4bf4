
/*
 * Notifies OnRenderParamsUpdated subscribers through SendAll; the subscriber method takes no
 * arguments even though Send receives a Room.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageRenderParamsUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRenderParamsUpdated();
		}

		public void Send(Room room)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnRenderParamsUpdated());
		}
	}
}
