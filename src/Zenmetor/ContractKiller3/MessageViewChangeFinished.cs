namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Message whose Send has SendAll's callback pass the ViewType to OnViewChangeFinished on
	/// subscribers.
	/// </summary>
	public class MessageViewChangeFinished: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnViewChangeFinished(ViewType viewType);
		}
		
		public void Send(ViewType viewType)
		{
			SendAll(m => (m as ISubscriber).OnViewChangeFinished(viewType));
		}
	}
}
