/*
 * Reveals a UILabel's text one character at a time as the animation factor grows. OnPlay picks the
 * target text, which is the forced text, otherwise the localized text, otherwise the label's own
 * text. It also starts an optional typing sound and can derive the duration from speed. OnUpdate
 * extends _readyText toward the target and writes it into the label, and OnStop stops and disposes
 * the sound.
 */
using UnityEngine;
using Zenmetor.SoundManager;

namespace Zenmetor.UIAnimation
{
    public class UIAnimationTypingText : UIAnimation
    {
        protected string _text;
        protected string _readyText;
        private int _length;
        protected UILabel _label;

        /// <summary>
        /// Set by the second Setup overload and used by only one OnPlay, which clears it; later
        /// plays fall back to the label text.
        /// </summary>
        private string _forcedText;
        
        public string typingSound;

        /// <summary>
        /// Characters per second; zero or negative keeps the configured duration.
        /// </summary>
        public float speed = -1.0f;

        private Color _color;
        private ISoundEffectInstance _typingSoundEffect;

        public UIAnimationTypingText Setup(float speed, float delay, float duration, Interpolators.EasingType easingType)
        {
            this.speed = speed;
            return Setup(delay, duration, easingType) as UIAnimationTypingText;
        }

        public UIAnimationTypingText Setup(string forcedText, float delay, float duration, Interpolators.EasingType easingType)
        {
            _forcedText = forcedText;
            return Setup(delay, duration, easingType) as UIAnimationTypingText;
        }

        protected override void OnPlay()
        {
            _label = GetComponent<UILabel>();
            _text = null;
            if (_label != null)
            {
                var text = _label.text;
                var localization = GetComponent<LabelLocalization>();
                if (localization != null)
                {
                    text = localization.currentText;
                }
                if (text == null)
                {
                    text = string.Empty;
                }
                // A forced text replaces the label text only when it is non-empty.
                _text = !string.IsNullOrEmpty(_forcedText) ? _forcedText : text;
                _length = _text.Length;
                _readyText = string.Empty;
                _forcedText = null;
            }

            if (!string.IsNullOrEmpty(typingSound))
            {
                _typingSoundEffect = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(typingSound);
                _typingSoundEffect.Play();
            }

            if (speed > 0)
            {
                // For example, 30 characters at speed 15 give a duration of 2 seconds; the count
                // includes bracket markup.
                duration = _length / speed;
            }
        }

        protected override void OnUpdate(float factor)
        {
            if (_label != null && _length > 0)
            {
                // The target count of characters to show; with 10 characters and a factor of 0.46,
                // 4.6 rounds to 5.
                var length = Mathf.RoundToInt(Mathf.Lerp(0, _length, factor));
                while (length - _readyText.Length > 0)
                {
                    var c = _text[_readyText.Length];
                    _readyText += c;

                    if (c == '[')
                    {
                        // An opening bracket pulls in everything up to and including the next ']'
                        // in one step, so bracketed markup never appears half-typed; with no
                        // closing bracket only the '[' is added.
                        var close = _text.IndexOf(']', _readyText.Length);
                        var extraLength = close >= 0 ? close - _readyText.Length + 1 : 0;
                        _readyText += _text.Substring(_readyText.Length, extraLength);
                    }
                }
                var text = _readyText;
                _label.text = text;
            }
        }

        protected override void OnStop()
        {
            // The effect exists only when typingSound was set during OnPlay.
            if(_typingSoundEffect != null)
            {
                _typingSoundEffect.Stop();
                _typingSoundEffect.Dispose();
            }
        }
    }
}
