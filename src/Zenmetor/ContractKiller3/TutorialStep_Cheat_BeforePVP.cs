/*
 * Seek-only step tied to the Cheat_BeforePVP data step; it does nothing on start or finish and
 * reports complete as soon as it is checked.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.Game.Server;
    public class TutorialStep_Cheat_BeforePVP : TutorialStep, ITutorialStepSeekOnly {
        public TutorialStep_Cheat_BeforePVP()
            : base(TutorialData.Step.Cheat_BeforePVP) {
        }
        protected override void OnStart() {
        }
        protected override void OnFinish() {
        }
        protected override bool IsComplete() {
            return true;
        }
    }
}
