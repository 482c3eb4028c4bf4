/*
 * Builds a Unity AnimationCurve from curve_data, a semicolon-separated list of x,y pairs parsed
 * with the invariant culture, and caches it on first access.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
	public class CurveRef : EntityRef
	{
		public string curve_data;

		private UnityEngine.AnimationCurve _curve;
		public UnityEngine.AnimationCurve Curve
		{
			get { return _curve ?? (_curve = GetAnimationCurve()); }
		}

		private UnityEngine.AnimationCurve GetAnimationCurve()
		{
			UnityEngine.AnimationCurve curve = new UnityEngine.AnimationCurve();
			// For "0,0; 1,2.5" the keys are (0,0) and (1,2.5) after trimming; an empty segment, as
			// from a trailing semicolon, makes float.Parse throw.
			string[] keysFirstCoordinates = curve_data.Split(new char[] { ';' });
			foreach (string key in keysFirstCoordinates)
			{
				string[] values = key.Split(new char[] { ',' });
				float x = float.Parse(values[0].Trim(), CultureInfo.InvariantCulture);
				float y = float.Parse(values[1].Trim(), CultureInfo.InvariantCulture);
				curve.AddKey(new Keyframe(x, y));
			}
			return curve;
		}
	}
}
