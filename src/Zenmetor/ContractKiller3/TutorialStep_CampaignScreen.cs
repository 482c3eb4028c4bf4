/*
 * Extends the base-screen step for PVECampaignScreen with one more condition: completion also
 * needs the campaign screen to have stopped reorganizing. Each update checks the current screen
 * until IsReorganizing is false, then calls the OnScreenFullyInitialized hook and latches the
 * flag. OnPrepare resets the flag.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.Localization;
    using Zenmetor.UIAnimation;
    using UnityEngine;

    public class TutorialStep_CampaignScreen : TutorialStep_BaseScreen<PVECampaignScreen> {
        private bool _screenFullyInitialized;

        public TutorialStep_CampaignScreen(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step tutorialStep)
            : base(tutorialStep) {
        }

        protected override void OnPrepare()
        {
            base.OnPrepare();
            _screenFullyInitialized = false;
        }

        protected override void OnUpdate() {
            base.OnUpdate();
            if (!_screenFullyInitialized)
            {
                // While ScreensManager has no instance yet, only a warning is logged and the check
                // runs again on the next update.
                if(ScreensManager.Instance != null)
                {
                    Assertion.Check(ScreensManager.Instance.GetCurrentScreen() != null, "ScreensManager.Instance.GetCurrentScreen() is empty");
                    PVECampaignScreen screen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
                    Assertion.Check(screen != null, "ScreensManager.Instance.GetCurrentScreen() not a PVECampaignScreen");
                    if(screen.IsReorganizing == false)
                    {
                        OnScreenFullyInitialized();
                        _screenFullyInitialized = true;
                    }
                } else
                {
                    LoggerSingleton<AppLogger>.Warn("Waiting for ScreensManager to initialize");
                }
            }
        }

        protected override bool IsComplete() {
            return base.IsComplete() && _screenFullyInitialized;
        }

        /// <summary>
        /// Hook for subclasses, called at most once per preparation, right before the flag is
        /// latched.
        /// </summary>
        protected virtual void OnScreenFullyInitialized() {
        }
    }
}
