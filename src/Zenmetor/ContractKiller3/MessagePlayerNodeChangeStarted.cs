
/*
 * Passes the PlayerNode from Send to OnPlayerNodeChangeStarted; MessagePlayerNodeChangeFinished,
 * elsewhere in this document, carries the matching end notice.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerNodeChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerNodeChangeStarted(PlayerNode node);
		}
		
		public void Send(PlayerNode node)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerNodeChangeStarted(node));
		}
	}
}
