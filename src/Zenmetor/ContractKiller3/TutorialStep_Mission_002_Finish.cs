/*
 * Level-finish step for the second mission that shows all elements except consumables and weapon
 * switch. It records the victory and finish analytics steps when gameplay ends and when the result
 * dialog closes.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission_002_Finish : TutorialStep_WaitForLevelFinished {
        public TutorialStep_Mission_002_Finish() {
        }
        protected override void OnStart() {
            base.OnStart();
            ShowAll();
            HideConsumables();
            HideWeaponSwitch();
        }
        protected override void OnGameplayFinished() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T2_VICTORY);
        }
        protected override void OnResultDialogClosed() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T2_FINISH);
        }
    }
}
