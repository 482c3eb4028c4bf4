/*
 * Starts tutorial_mission_004 and records the T4 start analytics step in OnFinish, before the base
 * step unsubscribes from the level and HUD messages.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.Game.Server;
    public class TutorialStep_Mission_004 : TutorialStep_Mission {
        public TutorialStep_Mission_004() : base(TutorialData.Step.Mission_004, "tutorial_mission_004") {
        }
        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_START);
            base.OnFinish();
        }
    }
}
