/*
 * Tweens the alpha of NGUI widgets on this object, or on its children when animateChildren is set,
 * between from and to. OnPlay collects the widgets, recording each one's colour when it is first
 * seen and skipping any passed to ExcludeWidget; AddWidget can add others directly. Each OnUpdate
 * blends the alpha and either sets it or, with multiplyOriginal, scales the recorded alpha.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// Sample animation script that shows how alpha can be animated.
    /// </summary>

    [AddComponentMenu("NGUI/Animation/Alpha")]
    public class UIAnimationAlpha : UIAnimation
    {
				public float from = 0f;
				public float to = 1f;

        public bool animateChildren = false;
        public bool multiplyOriginal = false;
        public bool includeInactive = false;

        /// <summary>
        /// Maps each widget to the colour recorded when it was first added. Existing entries are
        /// never replaced, so later plays keep using the first recorded colour.
        /// </summary>
        Dictionary<UIWidget, Color> _widgets = new Dictionary<UIWidget, Color>();

        /// <summary>
        /// Created on first exclusion; null means nothing is excluded. It filters only OnPlay, not
        /// AddWidget or widgets already collected.
        /// </summary>
        HashSet<UIWidget> _excludedWidgets;

        /// <summary>
        /// Starts from the widget's current alpha when a widget exists, otherwise from the stored
        /// from value.
        /// </summary>
        public UIAnimationAlpha Setup(float to, float delay, float duration, Interpolators.EasingType easingType) {
            UIWidget widget = GetComponent <UIWidget>();
            if (widget != null) {
                from = widget.color.a;
            }
            return Setup(widget != null ? widget.color.a : from, to, delay, duration, easingType);
        }

        public UIAnimationAlpha Setup(float from, float to, float delay, float duration, Interpolators.EasingType easingType) {
            this.from = from;
            this.to = to;
            return Setup (delay, duration, easingType) as UIAnimationAlpha;
        }

        public void ExcludeWidget(UIWidget widget) {
            if (_excludedWidgets == null) {
                _excludedWidgets = new HashSet<UIWidget>();
            }
            _excludedWidgets.Add(widget);
        }

        public void AddWidget(UIWidget widget) {
            if (_widgets.ContainsKey(widget) == false) {
                _widgets[widget] = widget.color;
            }
        }

        /// <summary>
        /// Cache the specified widget. This will allow, for example,
        /// animated alpha tween effect to modify the alpha of the widget
        /// rather than just override it.
        /// </summary>

        protected override void OnPlay () {
            // includeInactive applies only to the children search.
            UIWidget[] widgets = animateChildren ?
                GetComponentsInChildren <UIWidget> (includeInactive) : GetComponents <UIWidget>();
            foreach (UIWidget widget in widgets) {
                if (_widgets.ContainsKey(widget) == false
                    && (_excludedWidgets == null || (_excludedWidgets.Contains(widget) == false))) {
                    _widgets[widget] = widget.color;
                }
            }
        }

        protected override void OnUpdate(float factor)
        {
            // Linear blend: with from 0 and to 1, a factor of 0.25 gives 0.25. The result is not
            // clamped.
            float alpha = from * (1f - factor) + to * factor;
            foreach (KeyValuePair<UIWidget, Color> e in _widgets) {
                UIWidget widget = e.Key;
                if (widget != null) {
                    // The transform is flagged only when finalAlpha crosses 0.001. For example,
                    // going from 0.5 to 0 flags it, while going from 0.5 to 0.3 does not.
                    bool wasVisisble = widget.finalAlpha > 0.001f;
                    Color c = widget.color;
                    // With multiplyOriginal, a recorded alpha of 0.8 and a tween alpha of 0.5 give
                    // 0.4.
                    c.a = multiplyOriginal ? (e.Value.a * alpha) : alpha;
                    widget.color = c;

                    bool visible = widget.finalAlpha > 0.001f;
                    if (wasVisisble != visible) {
                        widget.cachedTransform.hasChanged = true;
                    }
                }
            }
        }
    }
}
