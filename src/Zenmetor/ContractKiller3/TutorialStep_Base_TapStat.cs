/*
 * Guides the player to tap one upgrade plate and finishes as soon as the upgrades screen raises
 * its selection-changed event. On start it disables tutorial colliders and keeps the returned
 * state so OnFinish can pass it back to Restore. It then finds the plate for the tutorial base
 * upgrade, starts the plate's glow blinking, points the HUD arrow at it and re-enables that
 * plate's collider. If the player cannot afford the upgrade, the top board's third-currency label
 * is overwritten with the price. OnFinish stops blinking on the same glow widget that was found at
 * start.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.Game;
    using Zenmetor.ContractKiller3.Game.Server;
    using Zenmetor.ContractKiller3.Model;
    using Zenmetor.UIAnimation;
    using UnityEngine;
    public class TutorialStep_Base_TapStat : TutorialStep {
        private const string BLINKING_WIDGET_PATH = "Content/AvailableGroup/Glow";
        private const string ARROW_WIDGET_PATH = "Content/AvailableGroup/Fill";
        private bool _statSelectionChanged;
        private object _storedCollidersState;
        /// <summary>
        /// Glow widget found in FocusOnTreeNodePlate; OnFinish reads it to stop blinking, so
        /// OnStart must have run before OnFinish.
        /// </summary>
        private Transform _widgetTransform;
        protected override void OnStart() {
            _storedCollidersState = TutorialColliders.Disable();
            UpgradesScreen upgradesScreen = Utils.FindObjectOfType<UpgradesScreen>();
            SetupUpgradeScreen(upgradesScreen);
            // Reset before the handler is attached, so only a selection made during this step can
            // complete it.
            _statSelectionChanged = false;
            upgradesScreen.SelectionChangedEvent += OnSelectionChanged;
            StoryDialog.Create("LID_STORY_BASE_UPGRADE_TITLE", "LID_STORY_BASE_UPGRADE_TEXT");
        }
        protected override void OnFinish() {
            TutorialColliders.Restore(_storedCollidersState);
            UIAnimationPresets.StopTutorialBlinking(_widgetTransform.GetComponent<UIWidget>());
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_BASE_UPGRADE_LVL);
        }
        protected override bool IsComplete() {
            return _statSelectionChanged;
        }
        private void OnSelectionChanged() {
            _statSelectionChanged = true;
        }
        private void SetupUpgradeScreen(UpgradesScreen screen) {
            TreeNodePlate nodePlate = GetBaseUpgradePlate(screen);
            FocusOnTreeNodePlate(nodePlate);
            UpdateTopBoardCurrency(nodePlate);
        }
        private static void UpdateTopBoardCurrency(TreeNodePlate upgradeNodePlate) {
            BaseUpgradeRef upgradeRef = upgradeNodePlate.Ref as BaseUpgradeRef;
            int price = Env.play.rules.GetStoreItemOf(upgradeRef.id).price_TC;
            int playerHasTC = Env.play.rules.gameState.Inventory.ThirdCurrency;
            // Example: a price of 50 with 30 held makes the label show 50; holding 50 or more
            // leaves the label untouched.
            bool playerOutOfMoney = playerHasTC < price;
            if (playerOutOfMoney) {
                ScreensManager.Instance.TopBoard.ThirdCurrencyLabel.nonLocalizedText = price.ToString();
            }
        }
        private TreeNodePlate GetBaseUpgradePlate(UpgradesScreen screen) {
            string upgradeID = PlayRulesTutorial.GetBaseUpgrade(Env.play.reference);
            return screen.GetPlateForUpgradeId(upgradeID);
        }
        private void FocusOnTreeNodePlate(TreeNodePlate nodePlate) {
            _widgetTransform = nodePlate.transform.Find(BLINKING_WIDGET_PATH);
            UIAnimationPresets.StartTutorialBlinking(_widgetTransform.GetComponent<UIWidget>());
            UIWidget arrowWidget = nodePlate.transform.Find(ARROW_WIDGET_PATH).GetComponent<UIWidget>();
            hud.Arrow.PointAt(arrowWidget, UIWidget.Pivot.BottomRight);
            // Runs after TutorialColliders.Disable in OnStart, so this plate's collider is the one
            // this step turns back on.
            nodePlate.collider.enabled = true;
        }
    }
}
