namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Message whose Send has SendAll's callback pass the Unit to OnUsableWeaponPressed on
	/// subscribers.
	/// </summary>
	public class MessageUsableWeaponPressed: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUsableWeaponPressed(Unit unit);
		}
		
		public void Send(Unit unit)
		{
			SendAll(m => (m as ISubscriber).OnUsableWeaponPressed(unit));
		}
	}
}
