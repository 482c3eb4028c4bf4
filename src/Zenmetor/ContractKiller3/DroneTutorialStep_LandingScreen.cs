/*
 * Landing-screen step of the drone tutorial, built with the Interim tutorial data step.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class DroneTutorialStep_LandingScreen : TutorialStep_LandingScreen
    {
        public DroneTutorialStep_LandingScreen() : base(TutorialData.Step.Interim)
        {
        }
    }
}
