namespace Zenmetor.ContractKiller3
{
    /// <summary> 
    /// Use this step to wait until the fifth mission is completed 
    /// and the player came back to the campaign screen 
    /// </summary>
    public class TutorialStep_WaitForMission05Finish : TutorialStep_WaitForLevelFinished
    {
        /// <summary>
        /// Order matters: HideConsumables after ShowAll leaves every element visible except
        /// consumables.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
        }

        /// <summary>
        /// Reported on every result dialog close, whether or not the mission was won.
        /// </summary>
        protected override void OnResultDialogClosed()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T5_FINISH);
        }
    }

    /// <summary> 
    /// Use this step to wait until the sixth mission is completed 
    /// and the player came back to the campaign screen 
    /// </summary>
    public class TutorialStep_WaitForMission06Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
        }

        /// <summary>
        /// Missions 6 to 8 send no analytics. They differ from the base only in element visibility
        /// at start.
        /// </summary>
        protected override void OnResultDialogClosed()
        {
        }
    }

    /// <summary> 
    /// Use this step to wait until the seventh mission is completed 
    /// and the player came back to the campaign screen 
    /// </summary>
    public class TutorialStep_WaitForMission07Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
        }

        protected override void OnResultDialogClosed()
        {
        }
    }

    /// <summary> 
    /// Use this step to wait until the eighth mission is completed 
    /// and the player came back to the campaign screen 
    /// </summary>
    public class TutorialStep_WaitForMission08Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
        }

        protected override void OnResultDialogClosed()
        {
        }
    }
}
