/*
 * Parameterless notification that calls OnBaseUpgraded on this message's subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBaseUpgraded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBaseUpgraded();
		}

		public void Send()
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnBaseUpgraded();
			});
		}
	}
}
