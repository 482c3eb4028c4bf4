using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Health notification: Send has SendAll's callback pass the DestructibleActor to
	/// OnUnitHealthChanged on subscribers cast to ISubscriber.
	/// </summary>
	public class MessageUnitHealthChanged: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitHealthChanged(Zenmetor.Actor.DestructibleActor actor);
		}
		
		public void Send(Zenmetor.Actor.DestructibleActor actor)
		{
			SendAll(m => (m as ISubscriber).OnUnitHealthChanged(actor));
		}
	}
}
