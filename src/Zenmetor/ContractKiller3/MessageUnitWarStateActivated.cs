namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Message whose Send has SendAll's callback invoke OnUnitWarStateActivated on subscribers cast
	/// to ISubscriber.
	/// </summary>
	public class MessageUnitWarStateActivated: Message
	{
		public interface ISubscriber: Message.ISubscriber
		{
			void OnUnitWarStateActivated();
		}
		
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnUnitWarStateActivated());
		}
	}
}
