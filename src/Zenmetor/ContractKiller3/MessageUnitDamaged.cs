using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Damage notification: Send captures the damaged Unit, the IWeapon, the DamageDescription and
	/// the Hitable, and SendAll's callback passes all four, in that order, to OnUnitDamaged on
	/// subscribers cast to ISubscriber.
	/// </summary>
	public class MessageUnitDamaged: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitDamaged(Unit unit, Zenmetor.Destructible.IWeapon weapon, DamageDescription damage, Zenmetor.Destructible.Hitable hitable);
		}
		
		public void Send(Unit unit, IWeapon weapon, DamageDescription damage, Zenmetor.Destructible.Hitable hitable)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as ISubscriber).OnUnitDamaged(unit, weapon, damage, hitable);
			} );
		}
	}
}
