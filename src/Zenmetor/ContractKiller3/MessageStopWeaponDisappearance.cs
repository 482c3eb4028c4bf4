/*
 * Message whose Send has SendAll's callback invoke OnStopWeaponDisappearance on subscribers cast
 * to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageStopWeaponDisappearance: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnStopWeaponDisappearance();
		}
		
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnStopWeaponDisappearance());
		}
	}
}
