
/*
 * Passes the PlayerNode reached to OnPlayerArriveToNode subscribers via a SendAll callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerArriveToNode : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerArriveToNode(PlayerNode node);
		}
		
		public void Send(PlayerNode node)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerArriveToNode(node));
		}
	}
}
