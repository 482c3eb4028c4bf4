/*
 * Rotates the object by blending two sets of local Euler angles.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Rotation")]
	public class UIAnimationRotation : UIAnimation
	{
		[Compact]
		public Vector3 from = Vector3.zero;
		[Compact]
		public Vector3 to = Vector3.zero;

		private Transform _transform;

		public Transform cachedTransform
		{
			get { if (_transform == null) _transform = transform; return _transform; }
		}

		public UIAnimationRotation Setup(Vector3 from, Vector3 to, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.from = from;
			this.to = to;

			return Setup(delay, duration, easingType) as UIAnimationRotation;
		}

		protected override void OnUpdate(float factor)
		{
			// Angles blend numerically, not by shortest arc: from (0,0,350) to (0,0,10) passes 180
			// at the midpoint, a 340-degree turn rather than 20.
			cachedTransform.localEulerAngles = from * (1f - factor) + to * factor;
		}
	}
}
