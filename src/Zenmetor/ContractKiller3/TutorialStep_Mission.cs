/*
 * Starts a tutorial PVE mission and completes once the level has loaded. The constructor resolves
 * the given key to a mission id through the reference data and asserts that it exists. OnStart
 * subscribes to the level-loaded and tutorial-HUD-started messages before it builds the mission
 * descriptor and starts the game, so neither message is missed. When the tutorial HUD starts,
 * every element is locked and hidden, and later steps unlock the ones they need.
 */
namespace Zenmetor.ContractKiller3 {
    using Game.Server;

    public class TutorialStep_Mission : TutorialStep, LevelLoadedMessage.ISubscriber, Message.ISubscriber, TutorialHUDStartedMessage.ISubscriber {
        private readonly string _missionId;
        private bool _levelLoaded;
        public TutorialStep_Mission(TutorialData.Step chapter, string missionId) : base(chapter) {
            _missionId = Model.RefUtils.GetString(Env.play.reference, missionId);
            Assertion.Check(_missionId != null, "Cannot find \"{0}\" in CommonRef", missionId);
        }
        protected override void OnPrepare() {
            _levelLoaded = false;
        }
        protected override void OnStart() {
            Model.MissionRef mission = Env.play.reference.Get<Model.MissionRef>(_missionId);
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
            GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(mission);
            PrototypeGame.Start();
        }
        protected override void OnFinish() {
            GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
            GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
        }
        protected override bool IsComplete() {
            return _levelLoaded;
        }
        public void OnTutorialHUDStarted(TutorialHUD thud) {
            thud.Elements.SetAllLocked(true);
            thud.Elements.SetAllVisible(false);
        }
        public void OnLevelLoaded() {
            _levelLoaded = true;
        }
    }
}
