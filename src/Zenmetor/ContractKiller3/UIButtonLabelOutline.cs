/*
 * Plays a short highlight on a target label when the button is pressed. The label's alpha and its
 * outline are both tweened along curves that rise to 1 at the midpoint and fall back to 0, so the
 * effect pulses and settles. Durations are divided by speedFactor, e.g. 1.5 gives about 0.167 s
 * for alpha and 0.233 s for the outline.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UIButtonLabelOutline : MonoBehaviour
    {
        public UILabel target;

        public float outlineX = 50.0f;
        public float speedFactor = 1.5f;

        void OnPress(bool isPressed)
        {
            // Presses are ignored on release, when the component is disabled, without a target, or
            // while an outline tween is already running on the label.
            if (enabled && isPressed && target != null && !TweenLabelOutline.IsRunning(target.gameObject)) // don't animate while highlight is being tweened
            {
                var alpha = TweenAlpha.Begin(target.gameObject, 0.25f / speedFactor, 0.15f);
                alpha.from = target.color.a;
                alpha.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.5f, 1, 1, 1), new Keyframe(1, 0, 0, 0));

                var color = target.color;
                color.a = 0.2f;
                // The outline colour is the label colour with its alpha lowered to 0.2, pushed
                // outward horizontally by outlineX.
                var tween = TweenLabelOutline.Begin(target.gameObject, 0.35f / speedFactor, new Vector2(outlineX, 0.0f), color);
                tween.animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.5f, 1, 0, 0), new Keyframe(1, 0, 0, 0));
                tween.style = UITweener.Style.Once;
                tween.method = UITweener.Method.EaseOut;
            }
        }
    }
}
