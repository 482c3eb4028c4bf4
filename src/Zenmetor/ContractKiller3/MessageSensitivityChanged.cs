
/*
 * Relays an int sensitivity level from Send to OnSensitivityChanged subscribers via a SendAll
 * callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageSensitivityChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnSensitivityChanged(int level);
		}

		public void Send(int level)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnSensitivityChanged(level));
		}
	}
}
