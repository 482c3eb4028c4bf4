
/*
 * Relays a moving flag to OnPlayerMoveStateChanged, so one message reports both the start and the
 * end of movement.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerMoving : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerMoveStateChanged(bool moving);
		}
		
		public void Send(bool moving)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnPlayerMoveStateChanged(moving));
		}
	}
}
