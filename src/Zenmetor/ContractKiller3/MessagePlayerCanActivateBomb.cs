
/*
 * Sends two independent flags to OnPlayerCanActivateBomb: whether activation is possible and
 * whether it is visible, so all four combinations can occur.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerCanActivateBomb : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerCanActivateBomb(bool can, bool visible);
		}
		
		public void Send(bool can, bool visible)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerCanActivateBomb(can, visible));
		}
	}
}
