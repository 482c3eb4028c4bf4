/*
 * Passes an AccuracyDataSet to subscribers through OnAccuracyDataSetChanged, one call per
 * subscriber in the snapshot.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageAccuracyDataSetChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAccuracyDataSetChanged(AccuracyDataSet data);
		}

		public void Send(AccuracyDataSet data)
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnAccuracyDataSetChanged(data);
			});
		}
	}
}
