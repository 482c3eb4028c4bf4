/*
 * Tutorial step that completes once a screen of type T is open, switching to it or loading the
 * menu level if needed. OnStart completes at once when the Menu level is loaded and either T is
 * current or IgnoreIfOnAnotherScreen is true. Otherwise it subscribes to screen-open events and
 * requests T.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_BaseScreen<T> : TutorialStep where T : BaseScreen
    {
        bool _screenOpened;

        public TutorialStep_BaseScreen(TutorialData.Step tutorialStep) : base(tutorialStep) {}
        protected virtual bool IgnoreIfOnAnotherScreen { get { return false; } }

        protected override void OnPrepare()
        {
            _screenOpened = false;
        }

        protected override void OnStart()
        {
            if (ScreenAlreadyOpened()) {
                _screenOpened = true;
                OnScreenStarted();
            } else {
                LoadScreen();
            }
        }

        protected override void OnFinish()
        {
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }

        protected override bool IsComplete()
        {
            return _screenOpened;
        }

        /// <summary>
        /// Completes for any screen that raises the event; the screen's type is not checked here.
        /// </summary>
        private void OnScreenOpened(BaseScreen screen)
        {
            _screenOpened = true;
            OnScreenStarted();
        }

        protected virtual void OnScreenStarted() {
        }

        bool ScreenAlreadyOpened()
        {
            if (UnityEngine.Application.loadedLevelName == "Menu") {
                if (IgnoreIfOnAnotherScreen) {
                    return true;
                }

                return ScreensManager.Instance.GetCurrentScreen() is T;
            }
            return false;
        }

        void LoadScreen()
        {
            // Subscribed before switching, so an open event raised during the switch is not
            // missed; OnFinish removes it, which does nothing when LoadScreen never ran.
            BaseScreen.OnScreenOpened += OnScreenOpened;

            // Unity's bool test on the instance is false when it is missing or destroyed; then T
            // becomes the start screen and the menu level is loaded.
            if (ScreensManager.Instance) {
                ScreensManager.Instance.SwitchTo<T>();
            } else {
                ScreensManager.StartFrom<T>();
                LevelLoader.LoadMenu();
            }
        }
    }
}
