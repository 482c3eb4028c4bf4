
/*
 * Argument-free notification calling OnPauseFinished; pairs with the MessagePauseStarted class
 * elsewhere in this document.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePauseFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPauseFinished();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPauseFinished());
		}
	}
}
