/*
 * Two messages for the briefing side panel: hiding carries no data, while showing passes the shown
 * CampaignScreenSidePanel to subscribers. Each keeps its own subscriber set.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBriefingSidePanelHided : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
                        void OnBriefingSidePanelHided();
		}

		public void Send()
		{
			SendAll((m) => {
				(m as ISubscriber).OnBriefingSidePanelHided();
			});
		}
	}

	public class MessageBriefingSidePanelShowed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel);
		}

		public void Send(CampaignScreenSidePanel panel)
		{
			SendAll((m) => {
				(m as ISubscriber).OnBriefingSidePanelShowed(panel);
			});
		}
	}
}
