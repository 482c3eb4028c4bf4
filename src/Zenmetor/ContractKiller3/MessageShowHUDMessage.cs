/*
 * Message for showing a HUD message: Send casts each subscriber handed to its callback and calls
 * OnShowHUDMessage.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageShowHUDMessage: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnShowHUDMessage(GUIMessage.Message message);
		}
		
		public void Send(GUIMessage.Message message)
		{
			SendAll(m => (m as ISubscriber).OnShowHUDMessage(message));
		}
	}
}
