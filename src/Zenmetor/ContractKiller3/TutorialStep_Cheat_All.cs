/*
 * Seek-only step tied to the Cheat_All data step: starting it loads the menu level, it reports
 * complete immediately, and finishing does nothing.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.Game.Server;
    public class TutorialStep_Cheat_All : TutorialStep, ITutorialStepSeekOnly {
        public TutorialStep_Cheat_All()
            : base(TutorialData.Step.Cheat_All) {
        }
        protected override void OnStart() {
            LevelLoader.LoadMenu();
        }
        protected override void OnFinish() {
        }
        protected override bool IsComplete() {
            return true;
        }
    }
}
