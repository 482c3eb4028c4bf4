/*
 * Relays an object-typed missile and its Ray to OnMissileStartedFlight; the Ray struct is copied
 * into each call.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageMissileStartedFlight : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissileStartedFlight(object missile, Ray ray);
		}
		
		public void Send(object missile, Ray ray)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnMissileStartedFlight(missile, ray));
		}
	}
}
