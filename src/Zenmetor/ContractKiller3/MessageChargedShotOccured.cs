/*
 * Passes the integer charge count from Send to each subscriber's OnChargedShotOccured callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageChargedShotOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnChargedShotOccured(int charges);
		}

		public void Send(int charges)
		{
			SendAll((m) => {
				(m as ISubscriber).OnChargedShotOccured(charges);
			});
		}
	}

}
