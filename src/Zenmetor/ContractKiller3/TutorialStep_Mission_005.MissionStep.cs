/*
 * Mission step for tutorial mission 005, bound to its tutorial data step and mission key. It
 * reports the mission start to analytics when the step finishes.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Mission_005 : TutorialStep_Mission
    {
        public TutorialStep_Mission_005 () : base(TutorialData.Step.Mission_005, "tutorial_mission_005")
        {}
        
        protected override void OnFinish()
        {
            // Analytics is sent first and the base finish logic runs after it.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T5_START);
            base.OnFinish();
        }
    }
}
