/*
 * Starts tutorial_mission_001 for the Mission_001 data step and records the T1 start analytics
 * step after the base step has launched the game.
 */
namespace Zenmetor.ContractKiller3 {
    using Game.Server;
    public class TutorialStep_Mission_001 : TutorialStep_Mission {
        public TutorialStep_Mission_001() : base(TutorialData.Step.Mission_001, "tutorial_mission_001") {
        }
        protected override void OnStart() {
            base.OnStart();
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_START);
        }
        protected override void OnFinish() {
            base.OnFinish();
        }
    }
}
