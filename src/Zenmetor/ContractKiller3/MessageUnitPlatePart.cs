using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Unit plate notification: Send captures a plate type, its visibility and the
	/// DestructibleActor, and SendAll's callback passes them to OnUnitPlatePartUpdated on
	/// subscribers cast to ISubscriber.
	/// </summary>
	public class MessageUnitPlatePart: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitPlatePartUpdated(UnitPlate.PlateType plateType, bool visible, Zenmetor.Actor.DestructibleActor actor);
		}
		public void Send(UnitPlate.PlateType plateType, bool visible, Zenmetor.Actor.DestructibleActor actor)
		{
			SendAll (delegate(Message.ISubscriber m) {
				(m as ISubscriber).OnUnitPlatePartUpdated(plateType, visible, actor);
			});
		}
	}
}
