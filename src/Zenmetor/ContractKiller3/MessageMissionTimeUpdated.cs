
/*
 * Argument-free notification; OnMissionTimeUpdated tells subscribers to reread mission time
 * themselves.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionTimeUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTimeUpdated();
		}
		
		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnMissionTimeUpdated());
		}
	}
}
