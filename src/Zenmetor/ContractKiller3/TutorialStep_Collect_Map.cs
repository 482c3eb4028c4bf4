/*
 * Landing-screen step bound to the Collect tutorial data step, adding nothing of its own.
 */
namespace Zenmetor.ContractKiller3 {
    using Game.Server;
    public class TutorialStep_Collect_Map : TutorialStep_LandingScreen {
        public TutorialStep_Collect_Map() : base(TutorialData.Step.Collect) {
        }
    }
}
