/*
 * Parameterless notification delivered as OnAlertingShout, whose spelling differs from the class
 * name.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageAllertingShout : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAlertingShout();
		}

		public void Send()
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnAlertingShout();
			});
		}
	}
}
