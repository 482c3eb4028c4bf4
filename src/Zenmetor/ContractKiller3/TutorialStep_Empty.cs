/*
 * Placeholder step with no start or finish work; IsComplete always returns false, so it never
 * reports completion.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Empty : TutorialStep {
        protected override void OnStart() {
        }
        protected override void OnFinish() {
        }
        protected override bool IsComplete() {
            return false;
        }
    }
}
