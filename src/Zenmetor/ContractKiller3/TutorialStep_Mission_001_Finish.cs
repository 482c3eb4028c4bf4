/*
 * Level-finish step for the first mission: it hides every element, unlocks only fire, zoom, cover
 * and left and right cover change, and shows the finish-mission message. Victory records analytics
 * and hides the message, closing the result dialog records the finish step, and unit deaths are
 * ignored.
 */
namespace Zenmetor.ContractKiller3 {
	public class TutorialStep_Mission_001_Finish : TutorialStep_WaitForLevelFinished {
		public TutorialStep_Mission_001_Finish() {
		}
		protected override string Text() {
			return "LID_TM_FINISH_MISSION";
		}
		protected override void OnStart() {
			base.OnStart();
			HideAll();
			ShowAndUnlock(TutorialElements.ItemType.Fire);
			ShowAndUnlock(TutorialElements.ItemType.ZoomButton);
			ShowAndUnlock(TutorialElements.ItemType.CoverButton);
			ShowAndUnlock(TutorialElements.ItemType.ChangeCoverLeft);
			ShowAndUnlock(TutorialElements.ItemType.ChangeCoverRight);
			hud.Message.Show(LocalizedText);
		}
		protected override void OnGameplayFinished() {
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_VICTORY);
			hud.Message.Hide();
		}
		protected override void OnResultDialogClosed() {
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_FINISH);
		}
		protected override void OnUnitDied() {
		}
	}
}
