
/*
 * Argument-free notification calling OnPauseStarted; pairs with the MessagePauseFinished class
 * elsewhere in this document.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePauseStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPauseStarted();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPauseStarted());
		}
	}
}
