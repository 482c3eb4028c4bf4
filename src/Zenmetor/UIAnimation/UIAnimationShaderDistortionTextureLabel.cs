/*
 * Same distortion animation, using the text variant of the distortion shader for labels.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Distortion Shader (Label)")]
	public class UIAnimationShaderDistortionTextureLabel : UIAnimationShaderDistortionTexture
	{
		protected override string GetShaderName()
		{
			return "CK3/UI/UI-Colored-Text-DistortionTexture";
		}

	}
}
