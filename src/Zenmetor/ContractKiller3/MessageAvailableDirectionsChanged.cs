/*
 * Delivers a link side and a player node to subscribers through OnAvailableDirectionsChanged, in
 * the order Send receives them.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageAvailableDirectionsChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAvailableDirectionsChanged(PlayerNodeLink.SideType side, PlayerNode node);
		}

		public void Send(PlayerNodeLink.SideType side, PlayerNode node)
		{
			SendAll((m) => {
				(m as ISubscriber).OnAvailableDirectionsChanged(side, node);
			});
		}
	}
}
