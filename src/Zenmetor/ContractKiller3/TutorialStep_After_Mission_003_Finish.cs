/*
 * Map-completion step after mission three; it reports TUI3_PLAY analytics before handing cleanup
 * to the base OnFinish.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_003_Finish : TutorialStep_WaitForMapComplete
    {
        public TutorialStep_After_Mission_003_Finish() : base(false)
        {
        }

        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_PLAY);

            base.OnFinish();
        }
    }
}
