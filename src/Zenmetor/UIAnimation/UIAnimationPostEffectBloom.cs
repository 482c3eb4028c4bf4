/*
 * Drives selected bloom settings from curves sampled at the progress factor. Each curve is applied
 * only when its animate flag is set, so unflagged settings are left untouched, and updates are
 * skipped when the current settings are not bloom settings.
 */
using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public class UIAnimationPostEffectBloom : UIAnimationPostEffect
	{
		public bool animateBlackThreshold;
		public AnimationCurve blackThreshold;

		public bool animateBlurSpread;
		public AnimationCurve blurSpread;

		public bool animateIntensity;
		public AnimationCurve intensity;

		public bool animateSaturationW;
		public AnimationCurve saturationW;

		protected override System.Type GetEffectType()
		{
			return typeof (BloomPostEffect);
		}

		private BloomPostEffectSettings setting
		{
			get { return GetSetting<BloomPostEffectSettings>(); }
		}

		protected override void OnUpdate(float factor)
		{
			var setting = this.setting;
			if (setting == null)
			{
				return;
			}

			if (animateBlackThreshold)
			{
				setting.blackThreshold = blackThreshold.Evaluate(factor);
			}

			if (animateBlurSpread)
			{
				setting.blurSpread = blurSpread.Evaluate(factor);
			}

			if (animateIntensity)
			{
				setting.intensity = intensity.Evaluate(factor);
			}

			if (animateSaturationW)
			{
				// Only the w component of the saturation vector changes; x, y and z keep their
				// values.
				setting.saturation.w = saturationW.Evaluate(factor);
			}
		}
	}

}
