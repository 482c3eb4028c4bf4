/*
 * Tutorial step that completes once a store screen has been opened. Colliders are disabled in
 * OnPrepare, which the step runner calls before OnStart. OnStart then unlocks and blinks the
 * Drones button, points the arrow at it and subscribes to screen-open events. Each opened screen,
 * and the screen current at start, goes through UpdateScreen, which shows a hint on a categories
 * screen and sets the completion flag on a StoreScreen.
 */
using System.Linq.Expressions;

using Zenmetor.ContractKiller3.Game.Server;
using Debug = UnityEngine.Debug;
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.ContractKiller3.GUI;

namespace Zenmetor.ContractKiller3
{
    public class DroneTutorialStep_WaitForDronesScreen : TutorialStep
    {
        bool _dronesScreenOpened;
        object _storedCollidersState;
        UISprite _dronesButton;

        public DroneTutorialStep_WaitForDronesScreen() {}

        protected override void OnPrepare()
        {
           _storedCollidersState = TutorialColliders.Disable();
        }

        protected override void OnStart()
        {
            _dronesScreenOpened = false;

            BaseScreen.OnScreenOpened += OnScreenOpened;

            _dronesButton = hud.Elements.GetFirst(TutorialElements.ItemType.Drones).Sprite;
            ShowAndUnlock(TutorialElements.ItemType.Drones);
            UIAnimationPresets.StartTutorialBlinking(_dronesButton);

            hud.Arrow.PointAt(_dronesButton, UIWidget.Pivot.BottomLeft);

            // Checks the screen already showing, because no open event will arrive for it;
            // starting on a StoreScreen completes the step at once.
            UpdateScreen(ScreensManager.Instance.GetCurrentScreen());
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT6_DRONE_WORKSHOP);

            UIAnimationPresets.StopTutorialBlinking(_dronesButton);
            _dronesButton = null;

            TutorialColliders.Restore(_storedCollidersState);

            // OnScreenOpened is reached through the type, so without this the handler would keep
            // receiving events after the step ends.
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }

        protected override bool IsComplete()
        {
            return _dronesScreenOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        private void UpdateScreen(BaseScreen screen)
        {
            if (screen is BaseCategoriesScreen) {
                hud.Message.ShowLocalized("LID_TM_TAP_DRONES");
            }

            if (screen is StoreScreen) {
                _dronesScreenOpened = true;
            }
        }
    }
}
