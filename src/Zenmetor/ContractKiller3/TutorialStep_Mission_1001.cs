/*
 * Steps for tutorial mission 1001: a mission step that reports the challenge start when it
 * finishes, and a level-finish step that trims the HUD and reports the challenge finish once the
 * result dialog closes.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Mission_1001 : TutorialStep_Mission
    {
        public TutorialStep_Mission_1001 () : base(TutorialData.Step.Mission_1001, "tutorial_mission_1001")
        {}
        
        protected override void OnFinish()
        {
            // TCHAL_START is reported before the base mission step finishes.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCHAL_START);
            base.OnFinish();
        }
    }

    public class TutorialStep_Mission_1001_Finish : TutorialStep_WaitForLevelFinished
    {
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
            // Besides consumables, the weapon switch is also hidden for this mission.
            HideWeaponSwitch();
        }

        protected override void OnResultDialogClosed()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCHAL_FINISH);
        }
    }
}
