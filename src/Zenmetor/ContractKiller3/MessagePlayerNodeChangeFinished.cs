
/*
 * Passes the PlayerNode from Send to OnPlayerNodeChangeFinished; MessagePlayerNodeChangeStarted,
 * elsewhere in this document, carries the matching start notice.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerNodeChangeFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerNodeChangeFinished(PlayerNode node);
		}
		
		public void Send(PlayerNode node)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerNodeChangeFinished(node));
		}
	}
}
