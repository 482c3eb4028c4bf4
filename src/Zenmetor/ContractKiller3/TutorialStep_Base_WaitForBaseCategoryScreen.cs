/*
 * Waits until a BaseCategoriesScreen is open, meanwhile focusing the bottom board's Base button
 * and pointing the arrow at it. The current screen is checked immediately at start and then again
 * on every BaseScreen.OnScreenOpened, so a category screen that is already showing also completes
 * the step. On the landing screen a hint message is shown.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.GUI;
    using UnityEngine;
    public class TutorialStep_Base_WaitForBaseCategoryScreen : TutorialStep {
        private bool _baseCategoryScreenOpened;
        protected override void OnStart() {
            _baseCategoryScreenOpened = false;
            BaseScreen.OnScreenOpened += OnScreenOpened;
            ScreensManager.Instance.BottomBoard.UpdateLocks();
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Base, true);
            DelayedCall.ExecuteOnNextFrame(() => hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Base)));
            UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
        }
        protected override void OnFinish() {
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Base, false);
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }
        protected override bool IsComplete() {
            return _baseCategoryScreenOpened;
        }
        private void OnScreenOpened(BaseScreen screen) {
            UpdateScreen(screen);
        }
        /// <summary>
        /// Subclasses can override this to show a different localization key on the landing screen.
        /// </summary>
        protected virtual string LandingScreenMessage { get { return "LID_TM_TAP_BASE_DEFENCE"; } }
        private void UpdateScreen(BaseScreen screen) {
            if(screen is LandingScreen) {
                hud.Message.ShowLocalized(LandingScreenMessage);
            }
            // Assigned rather than only set, so opening another screen afterwards clears
            // completion again.
            _baseCategoryScreenOpened = (screen is BaseCategoriesScreen);
        }
    }
}
