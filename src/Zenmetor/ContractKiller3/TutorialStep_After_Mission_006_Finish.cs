/*
 * Map-completion step after mission six that blocks the current screen's colliders, refreshes the
 * bottom board locks and focuses the Fight button, and points the arrow at Fight on the PVE
 * campaign screen.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_006_Finish : TutorialStep_WaitForMapComplete
    {
        object _storedCollidersState;

        public TutorialStep_After_Mission_006_Finish() : base(false)
        {
        }

        protected override void OnStart() {
            base.OnStart();

            // Only colliders under the current screen's object are disabled, so a current screen
            // must exist at start; OnFinish restores them after dropping the Fight focus and
            // before the base cleanup.
            _storedCollidersState = TutorialColliders.Disable(ScreensManager.Instance.GetCurrentScreen().gameObject);

            ScreensManager.Instance.BottomBoard.UpdateLocks();
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Fight, true);
        }

        protected override void OnFinish() {
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Fight, false);
            TutorialColliders.Restore(_storedCollidersState);

            base.OnFinish();
        }

        protected override void UpdateScreen(BaseScreen screen)
        {
            base.UpdateScreen(screen);

            if (screen is PVECampaignScreen) {
                hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Fight));
            }
        }
    }
}
