
/*
 * Landing-screen step for the Base chapter that is skipped when the inventory already holds base
 * upgrades.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Base_Map : TutorialStep_LandingScreen
    {
        bool _needToSkip;

        public TutorialStep_Base_Map() : base(Game.Server.TutorialData.Step.Base)
        {
            _needToSkip = false;
        }

        protected override void OnStart()
        {
            // With, say, one base upgrade, OnStart sets the skip flag instead of calling the base,
            // so no screen is opened and the skip is reported through NeedToSkipToTheNextChapter
            // once the step has started.
            if (BaseWasAlreadyUpgraded()) {
                Services.Tutorial.Logger.Warn("Skipping tutorial Base chapter because base was already upgraded");
                Skip();
            } else {
                base.OnStart();
            }
        }

        protected override bool IsNeedToSkipToTheNextChapter()
        {
            return _needToSkip;
        }

        protected override void OnScreenStarted()
        {
            base.OnScreenStarted();
            ScreensManager.Instance.BottomBoard.UpdateLocks();
        }

        bool BaseWasAlreadyUpgraded()
        {
            return Env.play.rules.gameState.Inventory.GetBaseUpgrades().Count > 0;
        }

        void Skip()
        {
            _needToSkip = true;
        }
    }
}
