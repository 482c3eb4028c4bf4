/*
 * Two knife-button steps reuse the shared knife-selection step. They differ only in which
 * analytics step they report when they finish, so the two taps can be told apart.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Mission_004_TapKnifeButton1 : TutorialStep_TapKnifeButton
    {
        public TutorialStep_Mission_004_TapKnifeButton1() { }
        
        protected override void OnFinish()
        {
            // The analytics event goes out before base.OnFinish, so it is recorded before the base
            // step unsubscribes from HUD state.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_KNIFE_SELECTED1);
            base.OnFinish();
        }
    }

    public class TutorialStep_Mission_004_TapKnifeButton2 : TutorialStep_TapKnifeButton
    {
        public TutorialStep_Mission_004_TapKnifeButton2() { }
        
        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T4_KNIFE_SELECTED2);
            base.OnFinish();
        }
    }
}
