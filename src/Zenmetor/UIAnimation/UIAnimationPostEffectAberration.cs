/*
 * Drives the chromatic aberration amount from a curve sampled at the progress factor, skipping
 * updates when the current settings are not aberration settings.
 */
using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public class UIAnimationPostEffectAberration : UIAnimationPostEffect
	{
		public AnimationCurve aberration;

		protected override System.Type GetEffectType()
		{
			return typeof (ChromaticAberrationPostEffect);
		}

		private ChromaticAberrationPostEffectSettings setting
		{
			get { return GetSetting<ChromaticAberrationPostEffectSettings>(); }
		}
		protected override void OnUpdate(float factor)
		{
			var setting = this.setting;
			if (setting == null)
			{
				return;
			}

			setting.aberration = aberration.Evaluate(factor);
		}
	}

}
