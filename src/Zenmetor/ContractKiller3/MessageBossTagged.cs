/*
 * Parameterless notification that calls OnBossTagged on this message's subscribers.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBossTagged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBossTagged();
		}

		public void Send()
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnBossTagged();
			});
		}
	}
}
