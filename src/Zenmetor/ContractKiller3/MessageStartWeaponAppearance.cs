/*
 * Message whose Send has SendAll's callback invoke OnStartWeaponAppearance on subscribers cast to
 * ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageStartWeaponAppearance: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnStartWeaponAppearance();
		}
		
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnStartWeaponAppearance());
		}
	}
}
