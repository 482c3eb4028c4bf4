
/*
 * Argument-free notification: Send gives SendAll a callback that calls OnIAPPurchaised.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageIAPPurchaised : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnIAPPurchaised();
		}
		
		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnIAPPurchaised());
		}
	}
}
