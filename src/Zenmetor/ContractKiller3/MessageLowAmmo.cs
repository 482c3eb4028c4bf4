
/*
 * Argument-free notification calling OnLowAmmo through SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLowAmmo : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLowAmmo();
		}
		
		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnLowAmmo());
		}
	}
}
