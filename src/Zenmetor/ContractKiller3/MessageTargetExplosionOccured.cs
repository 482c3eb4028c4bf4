/*
 * Explosion notification: Send captures the exploding ExplosiveActor and has SendAll's callback
 * pass it to OnTargetExplosionOccured on subscribers cast to ISubscriber.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MessageTargetExplosionOccured: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnTargetExplosionOccured(ExplosiveActor actor);
		}
		
		public void Send(ExplosiveActor actor)
		{
			SendAll(delegate(Message.ISubscriber m) {
				
				(m as ISubscriber).OnTargetExplosionOccured(actor);
			});
		}
	}
}
