
/*
 * Passes a HUDState value from Send to OnHUDStateChanged on each subscriber SendAll hands the
 * callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageHUDState : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnHUDStateChanged(HUDState state);
		}
		
		public void Send(HUDState state)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnHUDStateChanged(state));
		}
	}
}
