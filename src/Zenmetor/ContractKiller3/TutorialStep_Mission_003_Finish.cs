/*
 * Level-finish step for the third mission: all elements except consumables are shown, and the step
 * subscribes to boss-tagged and objective-result messages for its lifetime. The first boss tag
 * shows a hint and records analytics, and a boss-killed objective result records another step.
 * Victory and closing the result dialog each record their own step.
 */
namespace Zenmetor.ContractKiller3 {
    public class TutorialStep_Mission_003_Finish : TutorialStep_WaitForLevelFinished, Message.ISubscriber, MessageBossTagged.ISubscriber, MessageObjectiveResult.ISubscriber {
        private bool _bossWasTagged;
        public TutorialStep_Mission_003_Finish() {
        }
        protected override void OnStart() {
            base.OnStart();
            ShowAll();
            HideConsumables();
            _bossWasTagged = false;
            GameMessenger.Get<MessageBossTagged>().Subscribe(this);
            GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
        }
        protected override void OnFinish() {
            GameMessenger.Get<MessageBossTagged>().Unsubscribe(this);
            GameMessenger.Get<MessageObjectiveResult>().Unsubscribe(this);
            base.OnFinish();
        }
        public void OnBossTagged() {
            // Guarded so that repeated tags show the hint and record the analytics step only once;
            // OnStart resets the flag.
            if (!_bossWasTagged) {
                hud.Message.ShowLocalized("LID_TM_BOSS_TAGGED");
                _bossWasTagged = true;
                Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T3_TARGET_TAGGED);
            }
        }
        public void OnObjectiveResult(ObjectiveResult result) {
            // Other objective results are ignored.
            if (result == ObjectiveResult.BossKilled) {
                Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T3_TARGET_KILLED);
            }
        }
        protected override void OnGameplayFinished() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T3_VICTORY);
        }
        protected override void OnResultDialogClosed() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T3_FINISH);
        }
    }
}
