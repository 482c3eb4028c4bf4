
/*
 * Argument-free notification that calls OnHUDReset on subscribers via a SendAll callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageHUDReset : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnHUDReset();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnHUDReset());
		}
	}
}
