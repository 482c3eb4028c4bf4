
/*
 * Argument-free notification: Send gives SendAll a callback invoking OnOverrideChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageOverrideChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnOverrideChanged();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnOverrideChanged());
		}
	}
}
