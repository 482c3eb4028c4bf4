/*
 * Scales the object between two fixed x/y scales, keeping the z scale it has when play starts.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Scale (Absolute)")]
	public class UIAnimationScaleAbsolute : UIAnimationScale
	{
		[Compact]
		public Vector2 from = Vector2.one;
		[Compact]
		public Vector2 to = Vector2.one;

		/// <summary>
		/// The single-value overload scales uniformly from 1 to the given value.
		/// </summary>
		public UIAnimationScaleAbsolute Setup(float to, float delay, float duration, Interpolators.EasingType easingType)
		{
			return Setup(1f, to, delay, duration, easingType);
		}

		public UIAnimationScaleAbsolute Setup(float from, float to, float delay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			return Setup(new Vector2(from, from), new Vector2(to, to), delay, duration, easingType);
		}

		/// <summary>
		/// The vector overload likewise starts from scale one.
		/// </summary>
		public UIAnimationScaleAbsolute Setup(Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
		{
			return Setup(Vector2.one, to, delay, duration, easingType);
		}

		public UIAnimationScaleAbsolute Setup(Vector2 from, Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.from = from;
			this.to = to;

			return Setup(delay, duration, easingType) as UIAnimationScaleAbsolute;
		}

		protected override void OnPlay()
		{
			var s = cachedTransform.localScale;
			// Z comes from the current scale; from (1,1) to (2,2) on a scale of (3,3,5) runs from
			// (1,1,5) to (2,2,5).
			scaleFrom = new Vector3(from.x, from.y, s.z);
			scaleTo = new Vector3(to.x, to.y, s.z);
		}
	}
}
