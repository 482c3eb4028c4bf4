
/*
 * Relays an int energy amount from Send to OnEnergyChanged on the subscribers SendAll hands the
 * callback.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageEnergyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyChanged(int amount);
		}

		public void Send(int amount)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnEnergyChanged(amount));
		}
	}
}
