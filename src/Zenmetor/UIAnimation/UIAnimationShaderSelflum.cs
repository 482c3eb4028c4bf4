/*
 * Animates a self-illumination multiplier. Setup stores the two endpoints, and each update writes
 * the blended value to _Multiplier on every enumerated material before the base update.
 */
using UnityEngine;
using System.Linq;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Selflum Shader")]
	public class UIAnimationShaderSelflum : UIAnimationShader
	{
		public float multiplierFrom;
		public float multiplierTo;

		protected override string GetShaderName()
		{
			return "CK3/UI/UI-Colored-Selflum";
		}

		public UIAnimationShaderSelflum Setup(float from, float to, float delay, float duration, Interpolators.EasingType easingType)
		{
			multiplierFrom = from;
			multiplierTo = to;
			return Setup(delay, duration, easingType) as UIAnimationShaderSelflum;
		}
		
		protected override void OnUpdate(float factor)
		{
			// This blend is not clamped, so a factor outside 0..1 extrapolates; from 1 to 3 at a
			// factor of 0.5 gives 2.
			var currentMultiplier = multiplierFrom * (1f - factor) + multiplierTo * factor;
			
			foreach (var m in this)
			{
				m.SetFloat("_Multiplier", currentMultiplier);
			}

			base.OnUpdate(factor);
		}
	}
}
