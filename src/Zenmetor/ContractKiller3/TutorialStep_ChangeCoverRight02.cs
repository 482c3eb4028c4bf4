/*
 * Right cover-change lesson that hides all HUD elements before the base step shows the right-cover
 * element with its arrow and message. It records the change-cover analytics step on finish.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_ChangeCoverRight02 : TutorialStep_ChangeCover {
        public TutorialStep_ChangeCoverRight02() : base(TutorialElements.ItemType.ChangeCoverRight, UIWidget.Pivot.BottomLeft, "LID_TM_M05_COVER_01") {
        }
        protected override void OnStart() {
            HideAll();
            base.OnStart();
        }
        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T2_CHANGE_COVER);
            base.OnFinish();
        }
    }
}
