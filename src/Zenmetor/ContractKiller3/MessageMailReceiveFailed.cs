
/*
 * Argument-free notification that hands SendAll a callback calling OnMailReceiveFailed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMailReceiveFailed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMailReceiveFailed();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnMailReceiveFailed());
		}
	}
}
