/*
 * Keyboard-driven scene script that steps through tutorial HUD actions. Awake subscribes to HUD
 * start and destroy messages and sets the first camera found to solid-colour clearing. It also
 * destroys a FadeToBlack object if one exists, and fills Env.play with freshly read reference
 * data. Each space press runs Step for the counter and then increments it.
 */
using Zenmetor.ContractKiller3.HUD;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialTestScript : MonoBehaviour, Message.ISubscriber, TutorialHUDDestroyedMessage.ISubscriber, TutorialHUDStartedMessage.ISubscriber
    {
        private TutorialHUD _thud;
        private int _step;

        private void Awake()
        {
            GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
            GameMessenger.Get<TutorialHUDDestroyedMessage>().Subscribe(this);

            // Temp start (tutorial take responsibility for camera)
            Camera camera = FindObjectOfType(typeof(Camera)) as Camera;
            camera.clearFlags = CameraClearFlags.SolidColor;

            Object obj = FindObjectOfType(typeof(FadeToBlack));
            if (obj != null)
            {
                Debug.LogWarning("Removing FadeToBlack...");
                Destroy(obj);
            }

            Env.play = new Services.Play();

            // Other code reads reference data through Env.play.reference, as Armor does for armor
            // stats, so it is loaded here.
            Env.play.reference = ReferenceReader.ReadAndParse();
        }

        private void Start()
        {
            _step = 0;
        }

        private void OnDestroy()
        {
            GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
            GameMessenger.Get<TutorialHUDDestroyedMessage>().Unsubscribe(this);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                Step();
                // The first press runs case 0 and the second case 1. The third has no case and
                // does nothing, the fourth runs case 3, and later presses do nothing.
                _step++;
            }
        }

        public void OnTutorialHUDStarted(TutorialHUD thud)
        {
            _thud = thud;
        }

        public void OnTutorialHUDDestroyed()
        {
            _thud = null;
        }

        private void Step()
        {
            // _thud must have been set by a TutorialHUDStartedMessage before a press that hits a
            // case, or these calls throw NullReferenceException.
            switch (_step)
            {
                case 0:
                    _thud.Message.ShowLocalized("Hide all");
                    _thud.Elements.SetAllVisible(false);
                    break;
                case 1:
                    _thud.Message.ShowLocalized("Show zoom");
                    _thud.Elements.SetVisible(TutorialElements.ItemType.ZoomButton, true);
                    _thud.Arrow.PointAt(_thud.Elements.GetFirst(TutorialElements.ItemType.ZoomButton), UIWidget.Pivot.TopRight);
                    break;
                case 3:
                    _thud.Arrow.Hide();
                    _thud.Message.Hide();
                    break;
            }
        }
    }
}
