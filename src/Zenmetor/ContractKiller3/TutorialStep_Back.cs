/*
 * Tutorial step that completes when the top board's back button is pressed. It disables colliders,
 * shows the optional message, then re-enables just the back button and routes its action to
 * OnBackButtonPressed, which hides the arrow and message and sets the flag. OnFinish clears the
 * back action and restores the colliders.
 */
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Back : TutorialStep
    {
        private readonly string _message;
        private bool _backButtonPressed;
        private object _storedCollidersState;

        public TutorialStep_Back(string message)
        {
            _message = message;
        }

        protected override void OnStart()
        {
            _storedCollidersState = TutorialColliders.Disable();

            // A null message, as the store and upgrade variants pass, shows no text.
            if (_message != null) {
                hud.Message.ShowLocalized(_message);
            }

            _backButtonPressed = false;
            SetupBackButton();
        }

        protected override void OnFinish()
        {
            ScreensManager.Instance.TopBoard.SetBackAction(null);
            TutorialColliders.Restore(_storedCollidersState);
        }

        protected override bool IsComplete()
        {
            return _backButtonPressed;
        }

        private void OnBackButtonPressed()
        {
            hud.Arrow.Hide();
            hud.Message.Hide();

            _backButtonPressed = true;
        }

        private void SetupBackButton()
        {
            // Runs after the global collider disable, so the back button stays tappable while
            // everything else is blocked.
            ScreensManager.Instance.TopBoard.BackButton.collider.enabled = true;
            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(true);
            ScreensManager.Instance.TopBoard.SetBackAction(OnBackButtonPressed);

            hud.Arrow.PointAt(ScreensManager.Instance.TopBoard.BackButton.GetComponent<UIWidget>(), UIWidget.Pivot.BottomRight);
        }
    }
}
