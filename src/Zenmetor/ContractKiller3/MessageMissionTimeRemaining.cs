/*
 * Relays an int remaining-time value to OnMissionTimeRemaining subscribers; its units come from
 * the caller of Send.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageMissionTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTimeRemaining(int time);
		}
		
		public void Send(int time)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnMissionTimeRemaining(time));
		}
	}
}
