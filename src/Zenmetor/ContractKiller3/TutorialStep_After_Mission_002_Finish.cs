/*
 * Map-completion step after mission two; it reports TUI2_PLAY analytics before handing cleanup to
 * the base OnFinish.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_002_Finish : TutorialStep_WaitForMapComplete
    {
        public TutorialStep_After_Mission_002_Finish() : base(false)
        {
        }

        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI2_PLAY);

            base.OnFinish();
        }
    }
}
