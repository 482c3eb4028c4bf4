using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Death notification: Send has SendAll's callback pass the Unit, the IWeapon and the Hitable
	/// to OnUnitDied on subscribers.
	/// </summary>
	public class MessageUnitDied: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable);
		}
		
		public void Send(Unit unit, IWeapon weapon, Hitable hitable)
		{
			SendAll(m => (m as ISubscriber).OnUnitDied(unit, weapon, hitable));
		}
	}
}
