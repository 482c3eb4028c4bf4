
/*
 * Passes the target PlayerNode from Send to OnPlayerMoveToNode subscribers through a SendAll
 * callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerMoveToNode : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerMoveToNode(PlayerNode node);
		}
		
		public void Send(PlayerNode node)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerMoveToNode(node));
		}
	}
}
