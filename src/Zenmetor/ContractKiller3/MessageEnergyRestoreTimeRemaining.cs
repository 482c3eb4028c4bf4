/*
 * Relays an int time value to OnEnergyRestoreTimeRemaining subscribers; the units of time are set
 * by whoever calls Send, not here.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageEnergyRestoreTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyRestoreTimeRemaining(int time);
		}
		
		public void Send(int time)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnEnergyRestoreTimeRemaining(time));
		}
	}
}
