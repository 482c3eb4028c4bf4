/*
 * Waits until an UpgradesScreen opens for the player's equipped base unit set. Colliders are
 * disabled as early as OnPrepare and restored in OnFinish. OnStart makes the Base element's sprite
 * blink, points the arrow at it and checks the current screen, and the check runs again on every
 * opened screen. A BaseCategoriesScreen shows a hint; an UpgradesScreen completes the step only if
 * its upgradeable item id equals the equipped base unit set.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.GUI;
    using Zenmetor.Localization;
    using Zenmetor.UIAnimation;
    using UnityEngine;
    using Zenmetor.ContractKiller3.Game.Server;
    using Zenmetor.ContractKiller3.Model;
    public class TutorialStep_Base_WaitForUpgradeScreen : TutorialStep {
        private bool _baseUpgradeScreenOpened;
        private object _storedCollidersState;
        /// <summary>
        /// Kept so that OnFinish stops blinking on the same sprite it started on, and cleared
        /// afterwards.
        /// </summary>
        private UISprite _baseButton;
        protected override void OnPrepare() {
            _storedCollidersState = TutorialColliders.Disable();
        }
        protected override void OnStart() {
            _baseUpgradeScreenOpened = false;
            BaseScreen.OnScreenOpened += OnScreenOpened;
            _baseButton = hud.Elements.GetFirst(TutorialElements.ItemType.Base).Sprite;
            ShowAndUnlock(TutorialElements.ItemType.Base);
            UIAnimationPresets.StartTutorialBlinking(_baseButton);
            hud.Arrow.PointAt(_baseButton, UIWidget.Pivot.BottomRight);
            UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
        }
        protected override void OnFinish() {
            TutorialColliders.Restore(_storedCollidersState);
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_BASE_UPGRADE);
            UIAnimationPresets.StopTutorialBlinking(_baseButton);
            _baseButton = null;
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Base, false);
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }
        protected override bool IsComplete() {
            return _baseUpgradeScreenOpened;
        }
        private void OnScreenOpened(BaseScreen screen) {
            UpdateScreen(screen);
        }
        private void UpdateScreen(BaseScreen screen) {
            if(screen is BaseCategoriesScreen) {
                hud.Message.ShowLocalized("LID_TM_TAP_BASE");
            }
            UpgradesScreen upgradesScreen = screen as UpgradesScreen;
            if(upgradesScreen != null) {
                string upgradableItemId = upgradesScreen.GetUpgradeableItemId();
                string unitSetId = Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
                // The flag is only ever set true here and is reset only in OnStart, so once a
                // match is seen the step stays complete even if another screen opens.
                if(upgradableItemId == unitSetId) {
                    _baseUpgradeScreenOpened = true;
                }
            }
        }
    }
}
