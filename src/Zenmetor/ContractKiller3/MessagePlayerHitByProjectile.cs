/*
 * Relays a Vector3 to OnPlayerHittedByProjectile; Send names it sourcePos and the interface names
 * it directionToSource, but the value passes unchanged.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerHitByProjectile : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerHittedByProjectile(Vector3 directionToSource);
		}
		
		public void Send(Vector3 sourcePos)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerHittedByProjectile(sourcePos));
		}
	}
}
