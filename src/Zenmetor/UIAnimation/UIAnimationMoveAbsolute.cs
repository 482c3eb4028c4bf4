/*
 * Moves the object between two fixed local positions, copied into the base's endpoints when play
 * starts.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Move (Absolute)")]
	public class UIAnimationMoveAbsolute : UIAnimationMove
	{
		[Compact]
		public Vector2 from;
		[Compact]
		public Vector2 to;

		private Vector3 _initialPosition;

		public UIAnimationMoveAbsolute Setup(Vector2 from, Vector2 to, float delay, float duration, Interpolators.EasingType easingType = Interpolators.EasingType.Linear)
		{
			this.from = from;
			this.to = to;
			return Setup(delay, duration, easingType) as UIAnimationMoveAbsolute;
		}

		public UIAnimationMoveAbsolute Setup(Vector2 to, float delay, float duration, Interpolators.EasingType easingType)
		{
			// This overload takes the start from the local position at setup time, not play time,
			// and drops z.
			return Setup((Vector2)cachedTransform.localPosition, to, delay, duration, easingType);
		}

		protected override void OnPlay()
		{
			positionFrom = from;
			positionTo = to;
		}
	}
}
