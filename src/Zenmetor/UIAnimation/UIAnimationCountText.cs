/*
 * Counts a number shown on a label from one value to another as the animation advances. Setup
 * stores the range and an optional formatter, OnPlay looks up the label components on the same
 * object, and each OnUpdate interpolates, optionally rounds, formats and writes the text. A
 * LabelLocalization component, when present, receives the text instead of the UILabel.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public class UIAnimationCountText : UIAnimation
	{
		public float from;
		public float to;
		public bool round;
		public System.Func<float, string> formatter;

		private UILabel _label;
		private LabelLocalization _labelLocalization;

		public UIAnimationCountText Setup(float from, float to, float delayBeforeStart, float duration, Interpolators.EasingType easingType)
		{
			return Setup(from, to, delayBeforeStart, duration, easingType, null);
		}

		public UIAnimationCountText Setup(float from, float to, float delayBeforeStart, float duration, Interpolators.EasingType easingType, System.Func<float, string> formatter)
		{
			this.from = from;
			this.to = to;
			this.formatter = formatter;

			this.delayBeforeStart = delayBeforeStart;
			return Setup(0, duration, easingType) as UIAnimationCountText;
		}

		protected override void OnPlay()
		{
			_label = GetComponent<UILabel>();
			_labelLocalization = GetComponent<LabelLocalization>();
		}

		protected override void OnUpdate(float factor)
		{
			var value = Mathf.Lerp(from, to, factor);
			if (round)
			{
				value = Mathf.Round(value);
			}

			string text = null;
			if(formatter != null)
			{
				text = formatter(value);
			}
			else
			{
				// Rounding happens before the int cast, so a blended 2.6 shows as 3 rather than
				// being truncated to 2.
				text = round ? ((int)value).ToString() : value.ToString();
			}

			if(_labelLocalization != null)
			{
				_labelLocalization.nonLocalizedText = text;
			}
			else if(_label != null)
			{
				_label.text = text;
			}
		}
	}
}
