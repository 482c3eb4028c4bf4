/*
 * Base-screen step specialised to LandingScreen that passes its tutorial data step straight to the
 * generic base.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.Localization;
    using Zenmetor.UIAnimation;
    using UnityEngine;

    public class TutorialStep_LandingScreen : TutorialStep_BaseScreen<LandingScreen> {
        public TutorialStep_LandingScreen(Zenmetor.ContractKiller3.Game.Server.TutorialData.Step tutorialStep)
            : base(tutorialStep) {
        }
    }
}
