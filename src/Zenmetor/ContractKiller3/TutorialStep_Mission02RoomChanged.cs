/*
 * Room-change wait step whose finish adds nothing to the base behaviour.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission02RoomChanged : TutorialStep_WaitForRoomChangeFinished {
        protected override void OnFinish() {
            base.OnFinish();
        }
    }
}
