/*
 * Animates a distortion-texture shader on the overridden UI materials. OnPlay sets the distortion
 * texture and toggles the DISTORTION_ON/OFF keyword pair, each update pushes curve-scaled
 * distortion strength, texture shift, projection and rotation, and OnStop toggles the pair the
 * other way.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Distortion Shader")]
	public class UIAnimationShaderDistortionTexture : UIAnimationShader
	{
		public Texture distortionTexture;
		public float textureRotation;
		public float textureShiftFactor;
		[Compact]
		public Vector2 textureMoveDirection;
		[Compact]
		public Vector2 textureProjection = Vector2.one;

		[Compact]
		public Vector2 distortionFactor = Vector2.one;
		public AnimationCurve distortionFactorXCurve = AnimationCurve.Linear(0, 1, 1, 1);
		public AnimationCurve distortionFactorYCurve = AnimationCurve.Linear(0, 1, 1, 1);
		public AnimationCurve textureShiftCurve = AnimationCurve.Linear(0, 0, 1, 1);

		private Vector4 _distortion = Vector4.zero;

		protected override string GetShaderName()
		{
			return "CK3/UI/UI-Colored-DistortionTexture";
		}

		protected override void OnPlay()
		{
			// The base must run first so the loop below has override materials to visit.
			base.OnPlay();

			foreach (var mat in this)
			{
				mat.SetTexture("_DistortionTex", distortionTexture);
				UIAnimationUtil.ToggleKeyword(mat, "DISTORTION_ON", "DISTORTION_OFF");
			}
		}

		protected override void OnUpdate(float factor)
		{
			// Factor 0 forces zero distortion whatever the curves return; at factor 1 with the
			// default flat curves and distortionFactor (1,1) it is (1,1).
			_distortion.x = factor > 0 ? distortionFactorXCurve.Evaluate(factor) * distortionFactor.x : 0;
			_distortion.y = factor > 0 ? distortionFactorYCurve.Evaluate(factor) * distortionFactor.y : 0;
			
			var moveDir = textureMoveDirection.normalized*textureShiftCurve.Evaluate(factor)*textureShiftFactor;
			foreach (var mat in this)
			{
				mat.SetVector("_DistortionFactor", _distortion);
				mat.SetVector("_TextureShift", moveDir);
				mat.SetVector("_TextureProjection", textureProjection);
				mat.SetFloat("_TextureRotation", textureRotation);
			}

			base.OnUpdate(factor);
		}

		protected override void OnStop()
		{
			foreach (var mat in this)
			{
				UIAnimationUtil.ToggleKeyword(mat, "DISTORTION_OFF", "DISTORTION_ON");
			}

			// Keywords are reset before base.OnStop, which drops the material list.
			base.OnStop();
		}
	}
}
