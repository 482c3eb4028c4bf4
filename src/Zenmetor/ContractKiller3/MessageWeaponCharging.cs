using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Message whose Send has SendAll's callback pass the charge value t to OnWeaponCharging on
	/// subscribers.
	/// </summary>
	public class MessageWeaponCharging: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnWeaponCharging(float t);
		}
		
		public void Send(float t)
		{
			SendAll(m => (m as ISubscriber).OnWeaponCharging(t));
		}
	}
}
