/*
 * Second wave-kill step: it shows the same elements as the first wave plus the left and right
 * cover-change elements. It shows no message of its own and records no analytics.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission02KillWave2 : TutorialStep_WaitForWaveKilled {
        public TutorialStep_Mission02KillWave2() : base("LID_TM_M05_KILL_ALL") {
        }
        protected override void OnStart() {
            base.OnStart();
            ShowAll();
            HideCovers();
            HideWeaponSwitch();
            HideConsumables();
            ShowAndUnlock(TutorialElements.ItemType.ChangeCoverLeft);
            ShowAndUnlock(TutorialElements.ItemType.ChangeCoverRight);
        }
        protected override void OnFinish() {
            base.OnFinish();
        }
    }
}
