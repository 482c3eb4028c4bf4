
/*
 * Argument-free notification; subscribers that need fresh data read it themselves after
 * OnLeaderboardsUpdated.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLeaderboardsUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLeaderboardsUpdated();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnLeaderboardsUpdated());
		}
	}
}
