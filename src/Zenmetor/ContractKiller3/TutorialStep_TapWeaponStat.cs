/*
 * Runs on the upgrades screen. It disables colliders, then enables only the collider of the
 * tutorial weapon-upgrade plate and makes that plate blink with an arrow on it. It also disables
 * the back button and completes on the screen's first selection change. OnFinish restores
 * colliders and stops the blinking.
 */
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_TapWeaponStat : TutorialStep
    {
        protected override void OnStart()
        {
            _storedCollidersState = TutorialColliders.Disable();

            // The upgrades screen must already exist. It is located by type, not passed in.
            var upgradesScreen = Utils.FindObjectOfType<UpgradesScreen>();

            SetupUpgradeScreen(upgradesScreen);

            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);

            _statSelectionChanged = false;
            // The selection handler is attached after the flag reset, so only later selections
            // complete the step.
            upgradesScreen.SelectionChangedEvent += OnSelectionChanged;

            StoryDialog.Create("LID_STORY_WEAPON_UPGRADE_TITLE", "LID_STORY_WEAPON_UPGRADE_TEXT");
        }

        protected override void OnFinish()
        {
            TutorialColliders.Restore(_storedCollidersState);
            UIAnimationPresets.StopTutorialBlinking(_blinkingWidget);
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_AMMO_CHOSEN);
        }

        protected override bool IsComplete()
        {
            return _statSelectionChanged;
        }

        private void OnSelectionChanged()
        {
            _statSelectionChanged = true;
        }

        private void SetupUpgradeScreen(UpgradesScreen screen)
        {
            var nodePlate = GetWeaponUpgradePlate(screen);

            // The plate's own collider is re-enabled after all colliders were disabled, so it is
            // the only tappable target.
            FocusOnTreeNodePlate(nodePlate);
            UpdateTopBoardCurrency(nodePlate);
        }

        private static void UpdateTopBoardCurrency(TreeNodePlate upgradeNodePlate)
        {
            var upgradeRef = upgradeNodePlate.Ref as WeaponUpgradeRef;
            // Reads the soft-currency price of the upgrade's store item, using the id of the
            // plate's WeaponUpgradeRef.
            int needMoney = Env.play.rules.GetStoreItemOf(upgradeRef.id).price_SC;
            int plrMoney = Env.play.rules.gameState.Inventory.SoftCurrency;
            // Example: with a price of 500 and a balance of 200, the top board label shows 500.
            // With a balance of 600 the label is left alone.
            if (plrMoney < needMoney)
                ScreensManager.Instance.TopBoard.SoftCurrencyLabel.nonLocalizedText = needMoney.ToString();
        }

        private TreeNodePlate GetWeaponUpgradePlate(UpgradesScreen screen)
        {
            // The upgrade to highlight comes from the tutorial rules for the current reference
            // data.
            return screen.GetPlateForUpgradeId(PlayRulesTutorial.GetWeaponUpgrade(Env.play.reference));
        }

        private void FocusOnTreeNodePlate(TreeNodePlate nodePlate)
        {
            _blinkingWidget = GetBlinkingWidget(nodePlate);
            UIAnimationPresets.StartTutorialBlinking(_blinkingWidget);
            
            hud.Arrow.PointAt(GetArrowWidget(nodePlate), UIWidget.Pivot.BottomRight);

            nodePlate.collider.enabled = true;
        }

        public static UIWidget GetBlinkingWidget(TreeNodePlate nodePlate)
        {
            // Transform.Find takes a path relative to the plate, so both widgets must exist as
            // children at these paths.
            return nodePlate.transform.Find(BLINKING_WIDGET_PATH).GetComponent<UIWidget>();
        }

        public static UIWidget GetArrowWidget(TreeNodePlate nodePlate)
        {
            return nodePlate.transform.Find(ARROW_WIDGET_PATH).GetComponent<UIWidget>();
        }

        private bool _statSelectionChanged;
        private object _storedCollidersState;

        private UIWidget _blinkingWidget;

        /// <summary>
        /// The glow child blinks, and the arrow points at the fill child.
        /// </summary>
        private const string BLINKING_WIDGET_PATH = "Content/AvailableGroup/Glow";
        private const string ARROW_WIDGET_PATH = "Content/AvailableGroup/Fill";
    }
}
