/*
 * Starts tutorial_mission_002; unlike the first mission, the T2 start analytics step is recorded
 * in OnFinish rather than OnStart.
 */
namespace Zenmetor.ContractKiller3 {
    using Game.Server;

    public class TutorialStep_Mission_002 : TutorialStep_Mission {
        public TutorialStep_Mission_002() : base(TutorialData.Step.Mission_002, "tutorial_mission_002") {
        }

        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T2_START);
            base.OnFinish();
        }
    }
}
