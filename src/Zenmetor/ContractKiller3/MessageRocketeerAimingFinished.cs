/*
 * Relays the rocketeer whose aiming ended, typed as object, to OnRocketeerAimingFinished;
 * subscribers cast it as needed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageRocketeerAimingFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRocketeerAimingFinished(object rocketeer);
		}
		
		public void Send(object rocketeer)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnRocketeerAimingFinished(rocketeer));
		}
	}
}
