/*
 * Broadcasts a new AP value to this message's subscribers through OnAPChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageAPChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAPChanged(int ap);
		}

		public void Send(int ap)
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnAPChanged(ap);
			});
		}
	}
}
