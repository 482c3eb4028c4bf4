/*
 * First tutorial step. It has no start behavior, is complete at once, and reports the
 * tutorial-started analytics event when it finishes.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Start : TutorialStep
    {
        public TutorialStep_Start() : base(TutorialData.Step.Start) {}

        protected override void OnStart() { }
        
        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUTORIAL_STARTED);
        }

        protected override bool IsComplete()
        {
            // Always complete, so the step finishes at the first completion check.
            return true;
        }
    }
}
