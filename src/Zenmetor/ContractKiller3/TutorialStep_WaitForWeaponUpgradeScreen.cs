/*
 * Leads the player from the campaign screen to the upgrades screen of the assault weapon. OnStart
 * disables the back button, subscribes to screen-opened and briefing panel events, and runs
 * UpdateScreen on the campaign screen found at that moment. When the briefing panel shows, its
 * upgrade button blinks and gets the arrow; when it hides, the HUD message is cleared. The step
 * completes only when an UpgradesScreen opens for the assault weapon id from reference data.
 * OnFinish unsubscribes and sends analytics.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForWeaponUpgradeScreen : TutorialStep, MessageBriefingSidePanelHided.ISubscriber, MessageBriefingSidePanelShowed.ISubscriber
    {
        private const string UPGRADE_BUTTON_OBJECT_NAME = "ButtonUpgrade";
        private const string UPGRADE_BUTTON_BACKGROUND_NAME = "Background";

        /// <summary>
        /// Set by UpdateScreen only; opening upgrades for another item leaves it false.
        /// </summary>
        private bool _weaponUpgradeScreenOpened;

        protected override void OnStart()
        {
            _weaponUpgradeScreenOpened = false;

            BaseScreen.OnScreenOpened += OnScreenOpened;

            GameMessenger.Get<MessageBriefingSidePanelHided>().Subscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Subscribe(this);

            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);

            // A missing campaign screen gives null, which every type test in UpdateScreen rejects.
            PVECampaignScreen screen = (PVECampaignScreen)UnityEngine.Object.FindObjectOfType(typeof(PVECampaignScreen));
            UpdateScreen(screen);
        }

        protected override void OnFinish()
        {
            BaseScreen.OnScreenOpened -= OnScreenOpened;

            GameMessenger.Get<MessageBriefingSidePanelHided>().Unsubscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Unsubscribe(this);

            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_UPGRADE);
        }

        protected override bool IsComplete()
        {
            return _weaponUpgradeScreenOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        public void OnBriefingSidePanelHided()
        {
            ShowMessage(null, false);
        }

        public void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel)
        {
            FocusOnUpgradeButton(panel);
        }

        /// <summary>
        /// Only called with null in this step, so it hides the HUD message on the next frame if
        /// that message is active.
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
            PVECampaignScreen campaignScreen = screen as PVECampaignScreen;
            if (campaignScreen)
            {
                LockNotRecommendedMissions(campaignScreen);

                // Without an open briefing panel, the hint state is the same as after the panel
                // hides.
                if (!campaignScreen.HasSidePanel)
                {
                    OnBriefingSidePanelHided();
                }
            }

            UpgradesScreen upgradesScreen = screen as UpgradesScreen;
            // Unity's bool conversion rejects null and destroyed screens before the id is
            // compared.
            if (upgradesScreen && upgradesScreen.GetUpgradeableItemId() == PlayRulesTutorial.GetAssaultWeaponId(Env.play.reference))
            {
                _weaponUpgradeScreenOpened = true;
            }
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

        /// <summary>
        /// Depends on a ButtonUpgrade child with a Background child holding a UIWidget; that widget
        /// blinks and receives the arrow.
        /// </summary>
        void FocusOnUpgradeButton(CampaignScreenSidePanel panel)
        {
            Transform upgradeButton = panel.transform.FindChildTransform(UPGRADE_BUTTON_OBJECT_NAME);
            UIWidget upgradeButtonBackground = upgradeButton.FindChildTransform(UPGRADE_BUTTON_BACKGROUND_NAME).GetComponent<UIWidget>();

            UIAnimationPresets.StartTutorialBlinking(upgradeButtonBackground);
            hud.Arrow.PointAt(upgradeButtonBackground, UIWidget.Pivot.TopLeft);
        }
    }
}
