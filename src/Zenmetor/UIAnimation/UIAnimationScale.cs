/*
 * Base for scaling: subclasses fill scaleFrom and scaleTo in OnPlay, and each update blends the
 * local scale between them; both start at one.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public abstract class UIAnimationScale : UIAnimation
	{
		protected Vector3 scaleFrom = Vector3.one;
		protected Vector3 scaleTo = Vector3.one;

		private Transform _transform;

		public Transform cachedTransform
		{
			get { if (_transform == null) _transform = transform; return _transform; }
		}

		protected override void OnUpdate(float factor)
		{
			cachedTransform.localScale = scaleFrom * (1f - factor) + scaleTo * factor;
		}
	}
}
