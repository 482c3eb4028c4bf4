using Zenmetor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Blur notification: Send has SendAll's callback pass the spread value to OnToggleBlur on
	/// subscribers cast to ISubscriber.
	/// </summary>
	public class MessageToggleBlur: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnToggleBlur(float spread);
		}
		
		public void Send(float spread)
		{
			SendAll(m => (m as ISubscriber).OnToggleBlur(spread));
		}
	}
}
