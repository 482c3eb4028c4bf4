namespace Zenmetor.ContractKiller3
{
    /// <summary> 
    /// Use this step to wait until the fourth mission is completed 
    /// and the player came back to the campaign screen 
    /// </summary>
    public class TutorialStep_WaitForMission04Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
        }

        protected override void OnGameplayFinished()
        {
        }

        /// <summary>
        /// Reported on every result dialog close, whether or not the mission was won.
        /// </summary>
        protected override void OnResultDialogClosed()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_FINISH);
        }
    }
}
