
/*
 * Argument-free signal: Send wraps OnExplosionOccured in a callback and passes it to SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageExplosionOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnExplosionOccured();
		}
		
		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnExplosionOccured());
		}
	}
}
