
/*
 * Argument-free notification: Send hands SendAll a callback invoking OnLastUnitDied.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLastUnitDied : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLastUnitDied();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnLastUnitDied());
		}
	}
}
