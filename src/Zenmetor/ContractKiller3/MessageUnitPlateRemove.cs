using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Plate-removal notification: Send has SendAll's callback pass the DestructibleActor to
	/// OnUnitPlateRemove on subscribers cast to ISubscriber.
	/// </summary>
	public class MessageUnitPlateRemove: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitPlateRemove(Zenmetor.Actor.DestructibleActor actor);
		}
		
		public void Send(Zenmetor.Actor.DestructibleActor actor)
		{
			SendAll(m => (m as ISubscriber).OnUnitPlateRemove(actor));
		}
	}
}
