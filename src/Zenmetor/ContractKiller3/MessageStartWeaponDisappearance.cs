/*
 * Message whose Send has SendAll's callback invoke OnStartWeaponDisappearance, with no arguments,
 * on subscribers cast to ISubscriber.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MessageStartWeaponDisappearance: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnStartWeaponDisappearance();
		}
		
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnStartWeaponDisappearance());
		}
	}
}
