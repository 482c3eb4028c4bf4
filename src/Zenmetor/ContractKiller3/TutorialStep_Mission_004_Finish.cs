/*
 * Level-finish step for the fourth mission that shows everything except consumables and unlocks
 * the knife button. It records the finish step when the result dialog closes.
 */
namespace Zenmetor.ContractKiller3 {
	public class TutorialStep_Mission_004_Finish : TutorialStep_WaitForLevelFinished {
		public TutorialStep_Mission_004_Finish() {
		}
		protected override void OnStart() {
			base.OnStart();
			ShowAll();
			HideConsumables();
			ShowAndUnlock(TutorialElements.ItemType.KnifeButon);
		}
		protected override void OnResultDialogClosed() {
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_FINISH);
		}
	}
}
