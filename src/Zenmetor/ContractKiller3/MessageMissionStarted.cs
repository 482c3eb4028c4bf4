
/*
 * Relays a mission id string from Send to OnMissionStarted on subscribers via SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionStarted(string missionId);
		}
		
		public void Send(string missionId)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnMissionStarted(missionId));
		}
	}
}
