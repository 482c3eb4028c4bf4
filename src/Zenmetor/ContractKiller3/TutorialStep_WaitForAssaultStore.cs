/*
 * Keeps the player on the campaign flow until any store screen opens. On start and on every
 * screen-opened event, UpdateScreen reacts to the screen type: the landing screen focuses the
 * Campaign button, a campaign screen without a side panel prompts contract selection, and a store
 * screen completes the step. Briefing panel messages drive the hints. Hiding the panel points at
 * the Fight button. Showing it hides the message, blinks the panel's store button and opens a
 * story dialog once per start. OnFinish removes every subscription made in OnStart.
 */
using UnityEngine;

using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForAssaultStore : TutorialStep, MessageBriefingSidePanelHided.ISubscriber, MessageBriefingSidePanelShowed.ISubscriber
    {
        private const string STORE_ON_BRIEFING_BUTTON_OBJECT_NAME = "ButtonStore";
        private const string STORE_ON_BRIEFING_BUTTON_BACKGROUND_NAME = "Background";

        /// <summary>
        /// Set only by UpdateScreen when a StoreScreen opens; IsComplete reports it.
        /// </summary>
        private bool _storeScreenOpened;
        /// <summary>
        /// Limits the story dialog to the first time the briefing panel is shown after each
        /// OnStart.
        /// </summary>
        bool _storyDialogShowed;

        protected override void OnStart()
        {
            _storeScreenOpened = false;

            BaseScreen.OnScreenOpened += OnScreenOpened;

            GameMessenger.Get<MessageBriefingSidePanelHided>().Subscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Subscribe(this);

            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);

            // A missing campaign screen yields null, and UpdateScreen then matches none of its
            // type tests.
            PVECampaignScreen screen = (PVECampaignScreen)UnityEngine.Object.FindObjectOfType(typeof(PVECampaignScreen));
            UpdateScreen(screen);

            _storyDialogShowed = false;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI1_STORE);

            BaseScreen.OnScreenOpened -= OnScreenOpened;

            GameMessenger.Get<MessageBriefingSidePanelHided>().Unsubscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _storeScreenOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        public void OnBriefingSidePanelHided()
        {
            ShowMessage("LID_TM_SELECT_CONTRACT", false);
            hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Fight));
        }

        public void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel)
        {
            ShowMessage(null, false);

            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI1_SELECT);

            FocusOnBriefingStoreButton(panel);

            if (!_storyDialogShowed)
            {
                StoryDialog.Create("LID_STORY_BUY_ASSAULT_TITLE", "LID_STORY_BUY_ASSAULT_TEXT");
                _storyDialogShowed = true;
            }
        }

        /// <summary>
        /// A null message hides the HUD message, but only if it is active; otherwise the text is
        /// shown with the given shift. Both cases run on the next frame, using the message and
        /// shift captured by the delegate.
        /// </summary>
        private void ShowMessage(string message, bool shift)
        {
            DelayedCall.ExecuteOnNextFrame(delegate
                                           {
                                               if (message != null)
                                               {
                                                   hud.Message.SetShift(shift);
                                                   hud.Message.ShowLocalized(message);
                                               }
                                               else if (hud.Message.gameObject.activeSelf)
                                               {
                                                   hud.Message.Hide();
                                               }
                                           });
        }

        void UpdateScreen(BaseScreen screen)
        {
            if (screen is LandingScreen)
            {
                TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Campaign, true);
            }

            PVECampaignScreen campaignScreen = screen as PVECampaignScreen;
            if (campaignScreen)
            {
                LockNotRecommendedMissions(campaignScreen);

                // With the briefing panel already open, nothing is shown here.
                if (!campaignScreen.HasSidePanel)
                {
                    OnBriefingSidePanelHided();
                }
            }

            StoreScreen storeScreen = screen as StoreScreen;
            if (storeScreen)
            {
                _storeScreenOpened = true;
            }
        }

        void LockNotRecommendedMissions(PVECampaignScreen screen)
        {
        }

        /// <summary>
        /// Locks a mission plate whose recommended label is inactive, leaving recommended missions
        /// selectable.
        /// </summary>
        private void LockIfNotRecommended(TreeNodePlate treeNodePlate)
        {
            MissionNodePlate node = treeNodePlate as MissionNodePlate;

            if (!node.RecommendedLabel.activeSelf)
            {
                node.SetState(TreeNodePlateState.LOCKED);
            }
        }

        /// <summary>
        /// Relies on the panel holding a ButtonStore child with a Background child that carries a
        /// UIWidget; that widget blinks and receives the arrow.
        /// </summary>
        void FocusOnBriefingStoreButton(CampaignScreenSidePanel panel)
        {
            Transform storeButton = panel.transform.FindChildTransform(STORE_ON_BRIEFING_BUTTON_OBJECT_NAME);
            UIWidget storeButtonBackground = storeButton.FindChildTransform(STORE_ON_BRIEFING_BUTTON_BACKGROUND_NAME).GetComponent<UIWidget>();

            UIAnimationPresets.StartTutorialBlinking(storeButtonBackground);
            hud.Arrow.PointAt(storeButtonBackground, UIWidget.Pivot.TopLeft);
        }
    }
}
