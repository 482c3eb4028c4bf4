namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Message whose Send has SendAll's callback pass the ViewType to OnViewChangeImmediately on
	/// subscribers cast to ISubscriber.
	/// </summary>
	public class MessageViewChangeImmediately: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnViewChangeImmediately(ViewType viewType);
		}
		
		public void Send(ViewType viewType)
		{
			SendAll(m => (m as ISubscriber).OnViewChangeImmediately(viewType));
		}
	}
}
