/*
 * Waits on the campaign map until a TutorialPlayPressedOnBriefing message arrives. While it waits,
 * the campaign screen found at start and each later opened screen pass through UpdateScreen.
 * UpdateScreen turns the briefing panel's presence into the same handlers that panel messages
 * call. When the constructor enabled messages, the map shows CampaignMapText and the open briefing
 * shows BriefingText shifted; subclasses can replace either string.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForMapComplete : TutorialStep,
                                                   MessageBriefingSidePanelHided.ISubscriber, MessageBriefingSidePanelShowed.ISubscriber,
                                                   TutorialPlayPressedOnBriefingMessage.ISubscriber
    {
        /// <summary>
        /// Fixed at construction; false leaves both panel handlers with nothing to do.
        /// </summary>
        private readonly bool _showMessages;
        private bool _playButtonClicked;

        public TutorialStep_WaitForMapComplete(bool showMessages)
        {
            _showMessages = showMessages;
        }

        protected override void OnStart()
        {
            BaseScreen.OnScreenOpened += OnScreenOpened;
            GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Subscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelHided>().Subscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Subscribe(this);

            PVECampaignScreen screen = (PVECampaignScreen)UnityEngine.Object.FindObjectOfType(typeof(PVECampaignScreen));
            UpdateScreen(screen);
        }

        protected override void OnFinish()
        {
            BaseScreen.OnScreenOpened -= OnScreenOpened;
            GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Unsubscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelHided>().Unsubscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _playButtonClicked;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }
		
		public void TutorialPlayPressedOnBriefing()
		{
			_playButtonClicked = true;
		}

		public void OnBriefingSidePanelHided()
		{
			if (_showMessages)
			{
				ShowMessage(CampaignMapText, false);
			}
		}

        public void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel)
        {
			if (_showMessages)
			{
				ShowMessage(BriefingText, true);
			}
        }

		/// <summary>
		/// Localization ids passed to hud.Message.ShowLocalized.
		/// </summary>
		protected virtual string CampaignMapText
		{
			get { return "LID_TM_SELECT_CONTRACT"; }
		}

		protected virtual string BriefingText
		{
			get { return "LID_TM_BEGIN_MISSION"; }
		}

        /// <summary>
        /// Virtual so subclasses can react to other screens. A campaign screen calls one panel
        /// handler depending on HasSidePanel, and any other screen is ignored here.
        /// </summary>
        protected virtual void UpdateScreen(BaseScreen screen)
        {
            PVECampaignScreen campaignScreen = screen as PVECampaignScreen;
            if (campaignScreen)
            {
                LockNotRecommendedMissions(campaignScreen);

                if (!campaignScreen.HasSidePanel)
                {
                    OnBriefingSidePanelHided();
                }
                else
                {
                    // Null is enough, since this handler does not read the panel.
                    OnBriefingSidePanelShowed(null);
                }
            }
        }

        /// <summary>
        /// Runs on the next frame with the captured text and shift. Unlike the similar helpers in
        /// other steps, it has no hide branch and always shows the text.
        /// </summary>
        private void ShowMessage(string message, bool shift)
        {
            DelayedCall.ExecuteOnNextFrame(delegate
            {
                hud.Message.SetShift(shift);
                hud.Message.ShowLocalized(message);
            });
        }

        void LockNotRecommendedMissions(PVECampaignScreen screen)
        {
        }

        /// <summary>
        /// Locks a mission plate whose recommended label is inactive.
        /// </summary>
        private void LockIfNotRecommended(TreeNodePlate treeNodePlate)
        {
            MissionNodePlate node = treeNodePlate as MissionNodePlate;

            if (!node.RecommendedLabel.activeSelf)
            {
                node.SetState(TreeNodePlateState.LOCKED);
            }
        }
	}
}
