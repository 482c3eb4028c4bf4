/*
 * Final tutorial step. On start it reports tutorial completion to analytics, achievements and the
 * other Env services, enables netflow exception handling and returns to the landing screen.
 * Outside the Menu level it sets the landing screen as the starting screen and loads the menu;
 * inside the Menu level it only switches screens. It reports complete immediately.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.ContractKiller3.Game.Server;
    using Zenmetor.ContractKiller3.Model;
    using UnityEngine;
    public class TutorialStep_Complete : TutorialStep {
        public TutorialStep_Complete() : base(TutorialData.Step.Complete) {
        }
        protected override void OnStart() {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUTORIAL_COMPLETED);
            Env.achievements.Process(AchievementRef.Type.CompleteTutorial);
            Env.achievements.Flush();
            Env.nanigans.TutorialComplete();
            Env.playhaven.TutorialEnd();
            Env.adx.TutorialComplete();
            Env.netflow.EnableExceptionsHandling();
            if (Application.loadedLevelName != "Menu") {
                ScreensManager.StartFrom<LandingScreen>();
                LevelLoader.LoadMenu();
            } else {
                ScreensManager.Instance.SwitchTo<LandingScreen>();
            }
        }
        protected override void OnFinish() {
        }
        protected override bool IsComplete() {
            return true;
        }
    }
}
