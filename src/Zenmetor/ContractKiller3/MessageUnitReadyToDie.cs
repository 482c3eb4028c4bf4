using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Pre-death notification: Send has SendAll's callback pass the Unit, the IWeapon, the
	/// DamageDescription and the Hitable to OnUnitReadyToDie on subscribers cast to ISubscriber.
	/// </summary>
	public class MessageUnitReadyToDie: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable);
		}
		
		public void Send(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			SendAll(m => (m as ISubscriber).OnUnitReadyToDie(unit, weapon, damage, hitable));
		}
	}
}
