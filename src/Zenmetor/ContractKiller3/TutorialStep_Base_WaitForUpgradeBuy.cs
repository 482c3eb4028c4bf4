/*
 * Waits for the player to press the upgrade buy button while other tutorial colliders are
 * disabled. Focusing waits half a second and then for the end of a frame. After that the TCBuy
 * element is shown, unlocked and highlighted, and the upgrades screen's buy handler is replaced
 * with OnTCBuy. OnTCBuy shows the purchased label, hides the arrow, sets the completion flag and
 * records analytics.
 */
namespace Zenmetor.ContractKiller3 {
    using System;
    using UnityEngine;
    public class TutorialStep_Base_WaitForUpgradeBuy : TutorialStep {
        private bool _buyButtonPressed;
        private object _storedCollidersState;
        protected override void OnStart() {
            _storedCollidersState = TutorialColliders.Disable();
            _buyButtonPressed = false;
            DelayedCall.Execute(new YieldInstruction[] {
                    new WaitForSeconds(0.5f),
                    new WaitForEndOfFrame()
                }, FocusOnBuyButton);
        }
        protected override void OnFinish() {
            TutorialColliders.Restore(_storedCollidersState);
            hud.Focus.ClearFocus();
        }
        protected override bool IsComplete() {
            return _buyButtonPressed;
        }
        private void OnTCBuy() {
            Utils.FindObjectOfType<UpgradesScreen>().UpgradeInfoPlate.ShowUpgradePurchasedLabel();
            hud.Arrow.Hide();
            _buyButtonPressed = true;
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI_BASE_PURCHASE_LVL);
        }
        private void FocusOnBuyButton() {
            hud.Elements.OnTutorialElementsUpdate();
            ShowAndUnlock(TutorialElements.ItemType.TCBuy);
            OverwriteTCBuyHandler();
            // Errors from focusing or aiming the arrow are logged with their stack trace and not
            // rethrown, so the buy handler set just above stays in place.
            try {
                hud.Focus.FocusOn(TutorialElements.ItemType.TCBuy);
                hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.TCBuy), UIWidget.Pivot.BottomLeft);
            } catch(Exception e) {
                Debug.LogError("Exception thrown by Focus... Stack: " + e.StackTrace);
            }
        }
        private void OverwriteTCBuyHandler() {
            Utils.FindObjectOfType<UpgradesScreen>().BuyButtonOverrideHandler = OnTCBuy;
        }
    }
}
