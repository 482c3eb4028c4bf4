/*
 * Moves the object by an offset from wherever it is when play starts.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Move (Delta)")]
	public class UIAnimationMoveDelta : UIAnimationMove
	{
		[Compact]
		public Vector2 delta;

		public UIAnimationMoveDelta Setup(float dx, float dy, float delay, float duration, Interpolators.EasingType easingType)
		{
			return Setup(new Vector2(dx, dy), delay, duration, easingType);
		}

		public UIAnimationMoveDelta Setup(Vector2 delta, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.delta = delta;
			return Setup(delay, duration, easingType) as UIAnimationMoveDelta;
		}

		protected override void OnPlay()
		{
			// The start is read at play time, so a delta of (0, 50) on an object then at (10, 0)
			// ends at (10, 50) wherever it stood during setup.
			positionFrom = (Vector2)cachedTransform.localPosition;
			positionTo = positionFrom + delta;
		}
	}
}
