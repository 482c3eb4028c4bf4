/*
 * Second knife lesson using the THROW_KNIFE_2 message; it records the second-guard-killed
 * analytics step before the base step unsubscribes.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission_004_KillWithKnife2 : TutorialStep_KillWithKnife {
        public TutorialStep_Mission_004_KillWithKnife2() : base("LID_TM_THROW_KNIFE_2") {
        }
        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_SECOND_GUARD_KILLED);
            base.OnFinish();
        }
    }
}
