
/*
 * Passes a PlayerNode from Send to OnPlayerStartOpeningDoor; the node, not a Room or door object,
 * is what subscribers receive.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerStartOpeningDoor : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerStartOpeningDoor(PlayerNode node);
		}
		
		public void Send(PlayerNode node)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerStartOpeningDoor(node));
		}
	}
}
