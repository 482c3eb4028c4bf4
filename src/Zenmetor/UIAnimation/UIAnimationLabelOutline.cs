/*
 * Animates the outline distance of the UILabel on the same object between two offsets in a fixed
 * colour. OnPlay saves the label's effect style, colour and distance and forces the Outline style,
 * OnUpdate blends the distance, and OnStop restores the saved values. Without a UILabel every step
 * does nothing.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Label Outline")]
	public class UIAnimationLabelOutline : UIAnimation
	{
		[Compact]
		public Vector2 from = Vector2.zero;
		[Compact]
		public Vector2 to = Vector2.zero;
		public Color effectColor = Color.white;

		private UILabel _label;
		private UILabel.Effect _originalEffect;
		private Color _originalEffectColor;
		private Vector2 _originalEffectDistance;

		/// <summary>
		/// Only the target distance and colour are set; from keeps its current value, zero by
		/// default.
		/// </summary>
		public UIAnimationLabelOutline Setup(Vector2 to, Color effectColor, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.to = to;
			this.effectColor = effectColor;

			return Setup(delay, duration, easingType) as UIAnimationLabelOutline;
		}

		protected override void OnPlay()
		{
			_label = GetComponent<UILabel>();

			if (_label != null)
			{
				_originalEffect = _label.effectStyle;
				_originalEffectColor = _label.effectColor;
				_originalEffectDistance = _label.effectDistance;

				_label.effectStyle = UILabel.Effect.Outline;
			}
		}

		protected override void OnUpdate(float factor)
		{
			if (_label != null)
			{
				_label.effectDistance = from * (1f - factor) + to * factor;
				_label.effectColor = effectColor;
			}
		}

		protected override void OnStop()
		{
			if (_label != null)
			{
				_label.effectStyle = _originalEffect;
				_label.effectColor = _originalEffectColor;
				_label.effectDistance = _originalEffectDistance;
			}
		}
	}
}
