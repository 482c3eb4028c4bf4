/*
 * Base for moves: subclasses fill positionFrom and positionTo in OnPlay, and each update blends
 * them into the local x and y while keeping the current z.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public abstract class UIAnimationMove : UIAnimation
	{
		protected Vector2 positionFrom;
		protected Vector2 positionTo;

		private Transform _transform;

		public Transform cachedTransform
		{
			get { if (_transform == null) _transform = transform; return _transform; }
		}

		protected override void OnUpdate(float factor)
		{
			Vector2 position = positionFrom * (1f - factor) + positionTo * factor;
			cachedTransform.localPosition = new Vector3(position.x, position.y, cachedTransform.localPosition.z);
		}
	}
}
