/*
 * Holds the tutorial in the campaign until a given mission has been completed. The mission id is
 * looked up in the reference data under a key given by the subclass. Each time any screen opens,
 * the step checks whether that mission is completed. The 006 subclass binds the key for mission
 * 006.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Until_After_Mission : TutorialStep
    {
        public TutorialStep_Until_After_Mission(TutorialData.Step step, string missionId) : base(step)
        {
            // The constructor argument is a reference key, not the mission id itself. The id is
            // the string stored under that key.
            _missionId = RefUtils.GetString(Env.play.reference, missionId);
            Assertion.Check(_missionId != null, "Cannot find \"{0}\" in CommonRef", missionId);
        }

        // TutorialStep implementation
        // ===========================

        protected override void OnStart()
        {
            // The handler is attached before navigation, so the screen opened by the menu load is
            // also checked.
            BaseScreen.OnScreenOpened += OnCampaignScreenStarted;
            GoToCampaignScreen();
        }

        protected override void OnFinish()
        {
            BaseScreen.OnScreenOpened -= OnCampaignScreenStarted;
        }

        protected override bool IsComplete()
        {
            return _complete;
        }

        private void OnCampaignScreenStarted(BaseScreen screen)
        {
            // Assigned on every opened screen. Completion reflects the mission state when the
            // latest screen opened.
            _complete = Env.play.rules.IsMissionCompleted(_missionId);
        }

        private void GoToCampaignScreen()
        {
            // The campaign screen is chosen as the start screen first, and then the menu is
            // loaded.
            ScreensManager.StartFrom<PVECampaignScreen>();
            LevelLoader.LoadMenu();
        }

        private readonly string _missionId;
        private bool _complete;
    }

    public class TutorialStep_Until_After_Mission_006 : TutorialStep_Until_After_Mission
    {
        public TutorialStep_Until_After_Mission_006 () : base(TutorialData.Step.Until_After_Mission_006, "tutorial_mission_006")
        { }
    }
}
