/*
 * Passes the Unit given to Send on to subscribers through OnUnitAlertStateActivated.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageUnitAlertStateActivated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitAlertStateActivated(Unit unit);
		}

		public void Send(Unit unit)
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnUnitAlertStateActivated(unit);
			});
		}
	}
}
