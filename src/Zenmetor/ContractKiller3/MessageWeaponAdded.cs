/*
 * Message whose Send has SendAll's callback pass the item id string to OnWeaponAdded on
 * subscribers cast to ISubscriber.
 */
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3
{
	public class MessageWeaponAdded: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnWeaponAdded(string itemId);
		}
		
		public void Send(string itemId)
		{
			SendAll(m => (m as ISubscriber).OnWeaponAdded(itemId));
		}
	}
}
