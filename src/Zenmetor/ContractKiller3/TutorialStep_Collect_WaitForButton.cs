/*
 * Waits for the player to press the collect button on the landing screen and steers them back
 * there from other screens. A table built in the constructor maps each known screen type to a
 * focus action. The landing screen makes the Collect element blink and points the arrow at it.
 * Store-category and upgrades screens point the arrow at the Home button, and store and
 * equipment-store screens point it at the Back button. OnStart runs the action for the current
 * screen, subscribes to later screen openings and registers a one-time collect action on the
 * landing screen, which sets the completion flag.
 */
namespace Zenmetor.ContractKiller3 {
    using System;
    using System.Collections.Generic;
    using Zenmetor.UIAnimation;
    public class TutorialStep_Collect_WaitForButton : TutorialStep {
        private bool _collectButtonPressed;
        private UISprite _collect;
        /// <summary>
        /// Keys are exact runtime types, so a subclass of a listed screen has no entry of its own.
        /// </summary>
        private Dictionary<Type, Action> _screenActions = new Dictionary<Type, Action>();
        public TutorialStep_Collect_WaitForButton() {
            _screenActions[typeof(LandingScreen)] = FocusOnCollectButton;
            _screenActions[typeof(StoreCategoriesScreen)] = FocusOnHomeButton;
            _screenActions[typeof(StoreScreen)] = FocusOnBackButton;
            _screenActions[typeof(UpgradesScreen)] = FocusOnHomeButton;
            _screenActions[typeof(EquipmentStoreScreen)] = FocusOnBackButton;
        }
        protected override void OnStart() {
            hud.Message.ShowLocalized("LID_TM_TAP_TO_COLLECT");
            StoryDialog.Create("LID_STORY_COLLECT_TITLE", "LID_STORY_COLLECT_TEXT");
            BaseScreen.OnScreenOpened += OnScreenOpened;
            OnScreenOpened(ScreensManager.Instance.GetCurrentScreen());
            _collectButtonPressed = false;
            RegisterCollectHandler();
        }
        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_TC_COLLECT);
            BaseScreen.OnScreenOpened -= OnScreenOpened;
            hud.Message.Hide();
            // _collect is set only once the landing-screen action has run.
            UIAnimationPresets.StopTutorialBlinking(_collect);
        }
        protected override bool IsComplete() {
            return _collectButtonPressed;
        }
        private void OnScreenOpened(BaseScreen screen) {
            Type screenType = screen.GetType();
            if(_screenActions.ContainsKey(screenType)) {
                _screenActions[screenType].Invoke();
            } else {
                // For a screen type that is not listed, only an error is logged and no focus
                // action runs.
                LoggerSingleton<AppLogger>.Error("Cannot find action for passed screen type = ", screenType);
            }
        }
        private void OnCollectButtonPressed() {
            hud.Arrow.Hide();
            _collectButtonPressed = true;
        }
        private void RegisterCollectHandler() {
            // Found by searching the scene for an active LandingScreen object rather than asking
            // the screen manager.
            LandingScreen landingScreen = UnityEngine.Object.FindObjectOfType(typeof(LandingScreen)) as LandingScreen;
            landingScreen.SetOneTimeCollectAction(OnCollectButtonPressed);
        }
        private void FocusOnCollectButton() {
            _collect = hud.Elements.GetFirst(TutorialElements.ItemType.Collect).Sprite;
            ShowAndUnlock(TutorialElements.ItemType.Collect);
            UIAnimationPresets.StartTutorialBlinking(_collect);
            hud.Arrow.PointAt(_collect, UIWidget.Pivot.BottomLeft);
        }
        private void FocusOnHomeButton() {
            hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Home));
        }
        private void FocusOnBackButton() {
            hud.Arrow.PointAt(ScreensManager.Instance.TopBoard.BackButton.GetComponent<UIWidget>(), UIWidget.Pivot.BottomRight);
        }
    }
}
