/*
 * Step for the Completed data step that only enables netflow's auto resolver on start; it reports
 * complete at once and has nothing to do on finish.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.Game.Server;
    public class TutorialStep_Completed : TutorialStep {
        public TutorialStep_Completed()
            : base(TutorialData.Step.Completed) {
        }
        protected override void OnStart() {
            Env.netflow.EnableAutoResolver();
        }
        protected override void OnFinish() {
        }
        protected override bool IsComplete() {
            return true;
        }
    }
}
