/*
 * Animates a mask-transition shader. On play it assigns the mask texture to every material the
 * component enumerates. On each update it sets _Factor1 by interpolating between factor1From and
 * factor1To, and writes the fixed _Factor2 and texture projection. It then calls the base update.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Mask Transition Shader")]
	public class UIAnimationShaderMaskTransition : UIAnimationShader
	{
		public Texture maskTexture;
		public float factor1From;
		public float factor1To;
		public float factor2;

		[Compact]
		public Vector2 textureProjection = Vector2.one;

		protected override string GetShaderName()
		{
			return "CK3/UI/UI-MaskTransition";
		}

		protected override void OnPlay()
		{
			base.OnPlay();
			foreach (var material in this)
			{
				material.SetTexture("_MaskTex", maskTexture);
			}
		}

		protected override void OnUpdate(float factor)
		{
			// Mathf.Lerp clamps the factor to 0..1, so with from 0 and to 2 a factor of 0.25 gives
			// 0.5.
			var factor1 = Mathf.Lerp(factor1From, factor1To, factor);

			foreach (var material in this)
			{
				material.SetFloat("_Factor1", factor1);
				material.SetFloat("_Factor2", factor2);
				material.SetVector("_TextureProjection", textureProjection);
			}
			base.OnUpdate(factor);
		}
	}
}
