/*
 * First knife lesson using the THROW_KNIFE_1 message; it records the first-guard-killed analytics
 * step before the base step unsubscribes.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission_004_KillWithKnife1 : TutorialStep_KillWithKnife {
        public TutorialStep_Mission_004_KillWithKnife1() : base("LID_TM_THROW_KNIFE_1") {
        }
        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_FIRST_GUARD_KILLED);
            base.OnFinish();
        }
    }
}
