namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Message whose Send has SendAll's callback pass the ViewType to OnViewChangeStarted on
	/// subscribers.
	/// </summary>
	public class MessageViewChangeStarted: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnViewChangeStarted(ViewType viewType);
		}
		
		public void Send(ViewType viewType)
		{
			SendAll(m => (m as ISubscriber).OnViewChangeStarted(viewType));
		}
	}
}
