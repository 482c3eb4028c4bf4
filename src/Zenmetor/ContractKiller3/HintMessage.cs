/*
 * Shows a hint text with show and hide clips on the attached Animation, fading the label and
 * background together from the `_alpha` field while a clip plays. `Show` starts the show clip
 * directly when the object is inactive. Otherwise it plays the hide clip first and keeps the new
 * text in `_newMessage`. `OnHideAnimationCompleted` then either shows that stored text or
 * deactivates the object. `Update` runs both clips at real-time speed whatever `Time.timeScale`
 * is. With `AutoHide` set, it counts `ShowTime` down in real seconds once no clip is playing.
 */
using UnityEngine;
using Zenmetor.Localization;


namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(Animation))]
    public class HintMessage : MonoBehaviour
    {
        private const string ANIM_SHOW = "HintMessageShow";
        private const string ANIM_HIDE = "HintMessageHide";
        public LabelLocalization Label;
        public UISprite Background;
        public bool AutoHide;
        public float ShowTime;

        [HideInInspector]
        public float _alpha;
        private float _backgroundInitialAlpha;
        private float _activeTime;
        private UILabel _uiLabel;
        private Animation _anim;
        private string _newMessage;

        private object _activeElement;

        public void ShowLocalized(string messageId, object activeElement)
        {
            // Repeated calls for the same element are ignored, so a caller may call this every
            // frame without restarting the clip. `HideImmediate` clears the element, so it can
            // show again later.
            if (_activeElement != activeElement)
            {
                _activeElement = activeElement;
                Show(Strings.GetString(messageId));
            }
        }

        public void Show(string message)
        {
            if (!gameObject.activeSelf)
            {
                StartShowSequence(message);
            }
            else
            {
                HideAndShowNew(message);
            }
        }

        public void Hide()
        {
            // While the hide clip already plays, a pending `_newMessage` from `HideAndShowNew` is
            // kept instead of being discarded.
            if (!_anim.IsPlaying(ANIM_HIDE))
            {
                _newMessage = null;
                StartHideSequence();
            }
        }

        
        public void HideAndShowNew(string message)
        {
            _newMessage = message;
            StartHideSequence();
        }

        public void HideImmediate()
        {
            _anim.Stop();
            gameObject.SetActive(false);
            _activeElement = null;
        }

        void Awake()
        {
            _anim = GetComponent<Animation>();
            _uiLabel = Label.GetComponent<UILabel>();
            _backgroundInitialAlpha = Background.alpha;
            _alpha = 0;
            AdjustAlpha();
        }

        void Update()
        {
            if (_anim.isPlaying)
            {
                AdjustAlpha();
                AdjustAnimationsSpeed();
            }
            else if (AutoHide)
            {
                if (Time.timeScale > float.Epsilon)
                {
                    // Converts scaled frame time to real seconds: at timeScale 0.5 and deltaTime
                    // 0.01, 0.02 is subtracted. Near zero timeScale the countdown freezes.
                    _activeTime -= Time.deltaTime / Time.timeScale;
                }
                if (_activeTime <= 0)
                {
                    Hide();
                }
            }
        }

        public void OnHideAnimationCompleted()
        {
            if (_newMessage != null)
            {
                StartShowSequence(_newMessage);
            }
            else
            {
                HideImmediate();
            }
        }

        private void StartShowSequence(string message)
        {
            Debug.Log(message);
            Label.nonLocalizedText = message;
            gameObject.SetActive(true);
            _anim.Play(ANIM_SHOW);
            // The countdown only advances once no clip is playing, so `ShowTime` counts from the
            // end of the show clip.
            _activeTime = ShowTime;
        }

        private void StartHideSequence()
        {
            _anim.Play(ANIM_HIDE);
        }

        private void AdjustAlpha()
        {
            _uiLabel.alpha = _alpha;
            Background.alpha = _alpha * _backgroundInitialAlpha;
        }

        private void AdjustAnimationsSpeed()
        {
            if (Time.timeScale > float.Epsilon)
            {
                // Cancels time scaling: at timeScale 0.25 the clips run at speed 4, taking their
                // authored length in real time.
                _anim[ANIM_HIDE].speed = 1.0f / Time.timeScale;
                _anim[ANIM_SHOW].speed = 1.0f / Time.timeScale;
            }
        }
    }
}
