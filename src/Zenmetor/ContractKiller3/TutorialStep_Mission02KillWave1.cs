/*
 * Wave-kill step for the first wave: after the base setup it shows all elements except covers,
 * weapon switch and consumables. It displays the kill-all message and records analytics on finish.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission02KillWave1 : TutorialStep_WaitForWaveKilled {
        public TutorialStep_Mission02KillWave1() : base("LID_TM_M05_KILL_ALL") {
        }
        protected override void OnStart() {
            base.OnStart();
            ShowAll();
            HideCovers();
            HideWeaponSwitch();
            HideConsumables();
            hud.Message.Show(LocalizedText);
        }
        protected override void OnFinish() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T2_WAVE1_KILLED);
            base.OnFinish();
        }
    }
}
