/*
 * Tweens the colour of the UIWidget on this object from from to to, optionally restoring its
 * play-start colour when stopped.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    [AddComponentMenu("NGUI/Animation/Color")]
    public class UIAnimationColor : UIAnimation
    {
				public bool restoreOriginalColor;

				public Color from = Color.white;
				public Color to = Color.white;

				private Color _originalColor;
				private UIWidget _widget;

				public UIAnimationColor Setup(Color from, Color to, float delay, float duration, Interpolators.EasingType easingType) {
					this.from = from;
					this.to = to;
					return Setup (delay, duration, easingType) as UIAnimationColor;
				}

				protected override void OnPlay () {
					// The widget is looked up on every play; without one, both updates and stop do
					// nothing.
					_widget = GetComponent <UIWidget>();
					if (_widget != null) {
						_originalColor = _widget.color;
					}
				}

				protected override void OnUpdate(float factor) {
					if (_widget == null) {
						return;
					}

					// The transform is flagged only when finalAlpha crosses 0.001.
					bool wasVisisble = _widget.finalAlpha > 0.001f;
					_widget.color = Color.Lerp(from, to, factor);
					bool visible = _widget.finalAlpha > 0.001f;
					if (wasVisisble != visible) {
						_widget.cachedTransform.hasChanged = true;
					}
				}

				protected override void OnStop ()
				{
					// Restores the colour recorded at the last play start.
					if (_widget != null && restoreOriginalColor) {
						_widget.color = _originalColor;
					}
				}
    }
}
