
/*
 * Argument-free notification: Send hands SendAll a callback invoking OnPlayerRocketFire.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerRocketFire : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerRocketFire();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerRocketFire());
		}
	}
}
