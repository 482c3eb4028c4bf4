/*
 * Campaign-screen step for After_Mission_001_WithAssault that disables the top board's back button
 * once the base screen-start handling has run.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_001_WithAssault : TutorialStep_CampaignScreen
    {
        public TutorialStep_After_Mission_001_WithAssault() : base(Game.Server.TutorialData.Step.After_Mission_001_WithAssault)
        {
        }

        protected override void OnScreenStarted()
        {
            base.OnScreenStarted();
            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);
        }
    }
}
