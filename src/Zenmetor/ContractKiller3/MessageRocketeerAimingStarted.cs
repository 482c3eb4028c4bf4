/*
 * Relays an object-typed rocketeer and a Vector3 point to OnRocketeerAimingStarted; the point
 * struct is copied into each subscriber call.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageRocketeerAimingStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRocketeerAimingStarted(object rocketeer, Vector3 point);
		}
		
		public void Send(object rocketeer, Vector3 point)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnRocketeerAimingStarted(rocketeer, point));
		}
	}
}
