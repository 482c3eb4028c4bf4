/*
 * Tweens an NGUI panel's alpha between from and to, optionally scaled by the alpha the panel had
 * when play started.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// Sample animation script that shows how alpha can be animated.
    /// </summary>
    [AddComponentMenu("NGUI/Animation/Alpha Panel")]
    public class UIAnimationAlphaPanel : UIAnimation
    {
        public float from = 0f;
        public float to = 1f;
        public bool multiplyOriginal = false;

        UIPanel _panel;
        float _original;

        /// <summary>
        /// Fetches the UIPanel on this object on first access and caches it; returns null if there
        /// is none.
        /// </summary>
        public UIPanel panel {
            get {
                if (_panel == null) {
                    _panel = gameObject.GetComponent <UIPanel>();
                }
                return _panel;
            }
        }

        public UIAnimationAlphaPanel Setup(float to, float delay, float duration, Interpolators.EasingType easingType) {
            // Starts from the panel's current alpha, or from the stored from value when there is
            // no panel.
            return Setup (panel != null ? panel.alpha : from, to, delay, duration, easingType);
        }

        public UIAnimationAlphaPanel Setup(float from, float to, float delay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear) {
            this.from = from;
            this.to = to;
            return Setup (delay, duration, easingType) as UIAnimationAlphaPanel;
        }

        protected override void OnPlay () {
            if (panel != null) {
                // Records the alpha at play start for multiplyOriginal; this access also fills
                // _panel.
                _original = panel.alpha;
            }
        }

        protected override void OnUpdate(float factor)
        {
            // Clamped to 0..1. For example, from 0 to 2 at factor 0.75 gives 1.5, which becomes 1.
            float alpha = Mathf.Clamp01(Mathf.Lerp(from, to, factor));
            // Reads the cached field, which the panel getter fills in OnPlay or Setup.
            if (_panel != null) {
                _panel.alpha = multiplyOriginal ? (_original * alpha) : alpha;
            }
        }
    }
}
