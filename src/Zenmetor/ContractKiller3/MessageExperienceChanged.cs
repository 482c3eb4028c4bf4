
/*
 * Relays an int experience value from Send to OnExperienceChanged on subscribers reached through
 * SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageExperienceChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnExperienceChanged(int exp);
		}
		
		public void Send(int exp)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnExperienceChanged(exp));
		}
	}
}
