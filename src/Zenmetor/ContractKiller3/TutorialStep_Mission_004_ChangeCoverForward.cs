/*
 * Forward cover move for the fourth mission with the go-forward message: before the base setup it
 * hides all elements and sends a Fire input message with false. It records the moved-forward step
 * on finish.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission_004_ChangeCoverForward : TutorialStep_ChangeCover {
        public TutorialStep_Mission_004_ChangeCoverForward() : base(TutorialElements.ItemType.ChangeCoverForward, UIWidget.Pivot.BottomRight, "LID_TM_GO_FORWARD") {
        }
        protected override void OnStart() {
            HideAll();
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            base.OnStart();
        }
        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_MOVED_FORWARD);
            base.OnFinish();
        }
    }
}
