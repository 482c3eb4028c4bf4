using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Visibility notification: Send has SendAll's callback pass the visible flag to
	/// OnWeaponSwitchButtonVisibility on subscribers cast to ISubscriber.
	/// </summary>
	public class MessageWeaponSwitchButtonVisibility: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnWeaponSwitchButtonVisibility(bool visible);
		}
		
		public void Send(bool visible)
		{
			SendAll(m => (m as ISubscriber).OnWeaponSwitchButtonVisibility(visible));
		}
	}
}
