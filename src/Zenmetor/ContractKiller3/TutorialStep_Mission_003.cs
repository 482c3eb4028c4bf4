/*
 * Starts tutorial_mission_003 for the Mission_003 data step and records the T3 start analytics
 * step once the base step has started the game.
 */
namespace Zenmetor.ContractKiller3 {
    using Game.Server;
    public class TutorialStep_Mission_003 : TutorialStep_Mission {
        public TutorialStep_Mission_003() : base(TutorialData.Step.Mission_003, "tutorial_mission_003") {
        }
        protected override void OnStart() {
            base.OnStart();
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T3_START);
        }
    }
}
