
/*
 * Hands SendAll a callback that gives each ISubscriber the Unit reference passed to Send, via
 * OnEnemyShootToPlayer.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageEnemyShootToPlayer : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnemyShootToPlayer(Unit unit);
		}
		
		public void Send(Unit unit)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnEnemyShootToPlayer(unit));
		}
	}
}
