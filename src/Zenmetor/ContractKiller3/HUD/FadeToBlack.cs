/*
 * Draws a full-screen tinted quad after the camera renders, fading its alpha over time. FadeIn
 * raises the alpha from 0 to 1, which covers the screen, and FadeOut lowers it from 1 to 0. Update
 * advances the alpha in real time and stops once an end is reached. OnPostRender draws only while
 * the alpha is above zero. The one instance is published through Instance in Awake.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class FadeToBlack : MonoBehaviour
	{
		private const float DEFAULT_FADE_TIME = 1f;
		
		public Color BaseColor;
		public Material FullscreenQuadMaterial;

		private Color _color;

		private static FadeToBlack _instance;
		public static FadeToBlack Instance
		{
			get
			{
				Assertion.Check(_instance != null);
				return _instance;
			}
		}

		private float _alpha;
		private float _fadeSpeed;

		private Material _fullscreenQuadMaterial;

		private void Awake()
		{
			// Works on a copy of the material so that setting its colour does not change the
			// shared asset.
			_fullscreenQuadMaterial = new Material(FullscreenQuadMaterial);
			_fadeSpeed = 0f;
			_alpha = 0f;
			_color = BaseColor;
			// The alpha starts at 0, so nothing is drawn until a fade begins.
			_color.a *= _alpha;
			
			_instance = this;
		}

		public void FadeIn()
		{
			FadeIn(DEFAULT_FADE_TIME);
		}

		public void FadeOut()
		{
			FadeOut(DEFAULT_FADE_TIME);
		}

		public void FadeIn(float fadeTime)
		{
			_alpha = 0f;
			// The speed is in alpha per second. For example, a fadeTime of 0.5 gives a speed of 2,
			// so the fade finishes in half a second of real time.
			_fadeSpeed = 1f / fadeTime;
		}

		public void FadeOut(float fadeTime)
		{
			_alpha = 1f;
			_fadeSpeed = -1f / fadeTime;
		}

		private void Update()
		{
			if (_fadeSpeed != 0f)
			{
				_alpha = Mathf.Clamp01(_alpha + _fadeSpeed * Env.realTime.Delta); 
			
				_color.r = BaseColor.r;
				_color.g = BaseColor.g;
				_color.b = BaseColor.b;
				// The base colour's own alpha scales the result, so a BaseColor alpha below 1 caps
				// how dark the screen gets.
				_color.a = _alpha * BaseColor.a;
			}

			// Stopping depends on the drawn alpha reaching either end.
			if (_color.a <= 0f || _color.a >= 1f)
			{
				_fadeSpeed = 0f;//Not fading
			}
		}

		/// <summary>
		/// Unity calls this after the camera on the same object has rendered.
		/// </summary>
		private void OnPostRender()
		{
			if (_color.a <= 0f)
			{
				return;
			}
			
			_fullscreenQuadMaterial.SetColor("_Color", _color);
			DrawScreenQuad();
		}
		
		private void DrawScreenQuad()
		{
			_fullscreenQuadMaterial.SetPass(0);
			GL.PushMatrix();
			// The orthographic 0 to 1 space makes the four strip vertices cover the whole
			// viewport.
			GL.LoadOrtho();
			GL.LoadIdentity();
			GL.Begin(GL.TRIANGLE_STRIP);
			GL.TexCoord2(0, 0); GL.Vertex3(0, 0, 0);
			GL.TexCoord2(1, 0); GL.Vertex3(1, 0, 0);
			GL.TexCoord2(0, 1); GL.Vertex3(0, 1, 0);
			GL.TexCoord2(1, 1); GL.Vertex3(1, 1, 0);
			GL.End();
			GL.PopMatrix();
		}
	}
}
