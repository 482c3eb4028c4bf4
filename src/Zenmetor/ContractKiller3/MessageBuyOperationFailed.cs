/*
 * Parameterless notification that calls OnBuyOperationFailed on this message's subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBuyOperationFailed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBuyOperationFailed();
		}

		public void Send()
		{
			SendAll((m) => {
				(m as ISubscriber).OnBuyOperationFailed();
			});
		}
	}
}
