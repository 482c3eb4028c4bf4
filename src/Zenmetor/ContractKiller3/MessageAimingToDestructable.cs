/*
 * Sends a DestructibleActor to subscribers; Send's argument arrives as the actorFirst parameter of
 * OnAimingToDestructable.
 */
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	public class MessageAimingToDestructable : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAimingToDestructable(DestructibleActor actorFirst);
		}

		public void Send(DestructibleActor actor)
		{
			SendAll((m) =>
			        {
				(m as ISubscriber).OnAimingToDestructable(actor);
			});
		}
	}
}
