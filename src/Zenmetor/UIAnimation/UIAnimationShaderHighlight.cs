/*
 * Drives a highlight shader's time shift across the animation while setting the fixed multiplier,
 * delays and colour on every overridden material each update.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Highlight Shader")]
	public class UIAnimationShaderHighlight : UIAnimationShader
	{
		public Color color = Color.white;
		public float timeFrom = 0;
		public float multiplier = 1;
		public Vector2 timeDelay = Vector2.one;
		public float timeTo = 1;

		protected override string GetShaderName()
		{
			return "CK3/UI/UI-Colored-Highlight";
		}

		protected override void OnUpdate(float factor)
		{
			// With the defaults timeFrom 0 and timeTo 1, the shift equals the factor.
			float time = (timeFrom * (1 - factor) + timeTo * factor);
			foreach (var mat in this)
			{
				mat.SetFloat("_Multiplier", multiplier);
				mat.SetFloat("_TimeDelayX", timeDelay.x);
				mat.SetFloat("_TimeDelayY", timeDelay.y);
				mat.SetFloat("_TimeShift", time);
				mat.SetColor("_Color", color);
			}

			base.OnUpdate(factor);
		}
	}
}
