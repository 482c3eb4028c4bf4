/*
 * Campaign-screen step for After_Mission_006; on screen start it only refreshes the bottom board
 * locks, replacing the base handler without calling it.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_After_Mission_006 : TutorialStep_CampaignScreen
    {
        public TutorialStep_After_Mission_006() : base(Game.Server.TutorialData.Step.After_Mission_006)
        {
        }

        protected override void OnScreenStarted()
        {
            ScreensManager.Instance.BottomBoard.UpdateLocks();
        }
    }
}
