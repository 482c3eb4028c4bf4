/*
 * Message whose Send has SendAll's callback invoke OnStopWeaponAppearance on subscribers cast to
 * ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageStopWeaponAppearance: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnStopWeaponAppearance();
		}
		
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnStopWeaponAppearance());
		}
	}
}
