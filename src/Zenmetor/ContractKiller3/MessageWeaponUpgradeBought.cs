using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Upgrade purchase notification: Send has SendAll's callback pass the WeaponUpgradeRef to
	/// OnWeaponUpgradeBought on subscribers cast to ISubscriber.
	/// </summary>
	public class MessageWeaponUpgradeBought: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnWeaponUpgradeBought(WeaponUpgradeRef upRef);
		}
		
		public void Send(WeaponUpgradeRef upRef)
		{
			SendAll(m => (m as ISubscriber).OnWeaponUpgradeBought(upRef));
		}
	}
}
