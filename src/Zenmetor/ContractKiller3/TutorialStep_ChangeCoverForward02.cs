/*
 * Forward cover-change lesson: before the base setup it hides every element and sends a Fire input
 * message with false. On finish it records the forward-move analytics step and hides the message.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_ChangeCoverForward02 : TutorialStep_ChangeCover {
        public TutorialStep_ChangeCoverForward02() : base(TutorialElements.ItemType.ChangeCoverForward, UIWidget.Pivot.BottomRight, "LID_TM_M05_COVER_02") {
        }
        protected override void OnStart() {
            HideAll();
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            base.OnStart();
        }
        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T2_MOVE_FORWARD);
            hud.Message.Hide();
            base.OnFinish();
        }
    }
}
