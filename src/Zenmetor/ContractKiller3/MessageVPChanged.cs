namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Message whose Send has SendAll's callback pass the integer vp to OnVPChanged.
	/// </summary>
	public class MessageVPChanged: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnVPChanged(int vp);
		}
		
		public void Send(int vp)
		{
			SendAll(m => (m as ISubscriber).OnVPChanged(vp));
		}
	}
}
