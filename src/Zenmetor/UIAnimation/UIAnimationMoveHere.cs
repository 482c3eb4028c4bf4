/*
 * Slides the object into its current position from an offset away, the reverse of a delta move.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Move (Here)")]
	public class UIAnimationMoveHere : UIAnimationMove
	{
		[Compact]
		public Vector2 delta;

		public UIAnimationMoveHere Setup(float dx, float dy, float delay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			return Setup(new Vector2(dx, dy), delay, duration, easingType);
		}

		public UIAnimationMoveHere Setup(Vector2 delta, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.delta = delta;
			return Setup(delay, duration, easingType) as UIAnimationMoveHere;
		}


		protected override void OnPlay()
		{
			// The position at play time is the target; with delta (-100, 0) an object at (20, 0)
			// starts at (-80, 0) and ends back at (20, 0).
			positionTo = (Vector2)cachedTransform.localPosition;
			positionFrom = positionTo + delta;
		}
	}
}
