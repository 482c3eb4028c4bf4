/*
 * Waits for map completion after mission one. It disables the back button on start, focuses the
 * Campaign button on the landing screen and points the arrow at Fight on the PVE campaign screen.
 * It reports TUI1_PLAY before the base cleanup runs.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_001_Finish : TutorialStep_WaitForMapComplete
    {
        public TutorialStep_After_Mission_001_Finish() : base(false)
        {
        }

        protected override void OnStart() {
            base.OnStart();

            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);
        }

        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI1_PLAY);

            base.OnFinish();
        }

        protected override void UpdateScreen(BaseScreen screen)
        {
            base.UpdateScreen(screen);

            if (screen is LandingScreen) {
                TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Campaign, true);
            }

            if (screen is PVECampaignScreen) {
                hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Fight));
            }
        }
    }
}
