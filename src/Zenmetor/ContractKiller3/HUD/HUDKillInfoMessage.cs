/*
 * A single pooled HUDKillInfo callout. Init activates it, tints the label and glow, and plays the
 * appear animations. It then restarts the disappear animations with the caller's callback attached
 * to the longest one, so the callback fires once the whole message has faded. Reset only
 * deactivates the object; returning it to the pool is left to that callback.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HUDKillInfoMessage : MonoBehaviour
    {
        #region PublicVariables

        public LabelLocalization Label;
        public UISprite Glow;

        public UIAnimationAutoPlay AppearAnimations;
        public UIAnimationAutoPlay DisappearAnimations;

        public float LiveTime { get; private set; }

        #endregion

        #region PrivateVariables

        UILabel _label;

        #endregion

        #region UnityMethods

        void Awake()
        {
            _label = Label.gameObject.GetComponent<UILabel>();

            // Adds the three callout strings to the cache text, so HUDController.CacheFontData
            // requests their glyphs in advance.
            Label.gameObject.GetComponent<LabelTextCacher>().AdditionalCacheText =
                Strings.GetString("LID_CRITICAL") +
                Strings.GetString("LID_HEADSHOT") +
                Strings.GetString("LID_MULTI_KILL");
        }

        #endregion

        #region PublicMethods

        public bool IsAppearPlaying()
        {
            return AppearAnimations.IsPlaying();
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        public void Init(string info, Color color, Action onFinish)
        {
            gameObject.SetActive(true);

            Label.nonLocalizedText = info;

            _label.color = color;
            Glow.color = color;
            Glow.UpdateAnchors();

            AppearAnimations.Play();

            // The longest animation ends last, so its duration is the message's lifetime and its
            // onFinish is the end signal.
            UIAnimation.UIAnimation disappear = DisappearAnimations.collectedAnimations.GetLongest();
            LiveTime = disappear.totalDuration;
            // The callback is detached while the previous run is stopped, then reattached for the
            // new run.
            disappear.onFinish = null;

            DisappearAnimations.Stop();
            disappear.onFinish = onFinish;
            DisappearAnimations.Play();
        }

        public void Reset()
        {
            gameObject.SetActive(false);
        }

        #endregion
    }
}
