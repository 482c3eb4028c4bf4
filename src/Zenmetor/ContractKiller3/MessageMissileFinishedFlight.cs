/*
 * Relays the missile that finished flying, typed as object, so subscribers must cast it to
 * whatever type they expect.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageMissileFinishedFlight : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissileFinishedFlight(object missile);
		}
		
		public void Send(object missile)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnMissileFinishedFlight(missile));
		}
	}
}
