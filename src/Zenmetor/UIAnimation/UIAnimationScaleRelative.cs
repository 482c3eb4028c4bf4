/*
 * Scales the object by multiples of the scale it has when play starts, so from and to are factors
 * rather than absolute scales.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Scale (Relative)")]
	public class UIAnimationScaleRelative : UIAnimationScale
	{
		[Compact]
		public Vector2 from = Vector2.one;
		[Compact]
		public Vector2 to = Vector2.one;

		/// <summary>
		/// A start factor of 1 means the animation begins at the current scale.
		/// </summary>
		public UIAnimationScaleRelative Setup(float to, float delay, float duration, Interpolators.EasingType easingType)
		{
			return Setup(1.0f, to, delay, duration, easingType);
		}

		public UIAnimationScaleRelative Setup(float from, float to, float delay, float duration, Interpolators.EasingType easingType)
		{
			return Setup(new Vector2(from, from), new Vector2(to, to), delay, duration, easingType);
		}

		public UIAnimationScaleRelative Setup(Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
		{
			return Setup(Vector2.one, to, delay, duration, easingType);
		}

		public UIAnimationScaleRelative Setup(Vector2 from, Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.from = from;
			this.to = to;
			return this.Setup(delay, duration, easingType) as UIAnimationScaleRelative;
		}

		protected override void OnPlay()
		{
			var s = cachedTransform.localScale;
			// With a scale of (2,2,1), from (1,1) and to (1.5,1.5) run from (2,2,1) to (3,3,1); z
			// is never multiplied.
			scaleFrom = new Vector3(s.x * @from.x, s.y * @from.y, s.z);
			scaleTo = new Vector3(s.x * to.x, s.y * to.y, s.z);
		}
	}
}
