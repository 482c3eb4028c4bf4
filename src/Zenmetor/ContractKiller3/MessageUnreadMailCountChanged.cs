using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Argument-free notification: Send has SendAll's callback invoke OnUnreadMailCountChanged on
	/// subscribers cast to ISubscriber.
	/// </summary>
	public class MessageUnreadMailCountChanged: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnreadMailCountChanged();
		}
		
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnUnreadMailCountChanged());
		}
	}
}
