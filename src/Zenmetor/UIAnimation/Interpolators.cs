/*
 * Turns an easing type into a function of elapsed time t, start value b, total change c and
 * duration d; each curve returns b at t = 0 and b + c at t = d. Linear and any value not in the
 * switch get the linear curve.
 */
using System;

namespace Zenmetor.UIAnimation
{
	public static class Interpolators
	{
		public delegate float Interpolator(float t, float b, float c, float d);

		public enum EasingType
		{
			Linear,
			SinusoidalOut,
			SinusoidalInOut,
			ExponentialOut,
			CircularIn,
			CircularOut,
			BackIn,
			BounceInOut,
		}

		public static Interpolator GetInterpolator(EasingType easingType)
		{
			switch (easingType)
			{
				case EasingType.SinusoidalOut: return sineOut;
				case EasingType.SinusoidalInOut: return sineInOut;
				case EasingType.ExponentialOut: return expoOut;
				case EasingType.CircularIn: return circIn;
				case EasingType.CircularOut: return circOut;
				case EasingType.BackIn: return backIn;
				case EasingType.BounceInOut: return bounceInOut;
				default: return linear;
			}
		}

		private static float linear(float t, float b, float c, float d)
		{
			return c * t / d + b;
		}

		private static float sineOut(float t, float b, float c, float d)
		{
			return c * (float)Math.Sin(t / d * (Math.PI / 2)) + b;
		}

		private static float sineInOut(float t, float b, float c, float d)
		{
			return -c / 2 * ((float)Math.Cos(Math.PI * t / d) - 1) + b;
		}

		private static float expoOut(float t, float b, float c, float d)
		{
			// The guard makes the end exact: at t = d the formula alone gives b + c·(1 - 1/1024),
			// about b + 0.999c.
			return t >= d ? b + c : c * (-(float)Math.Pow(2, -10 * t / d) + 1) + b;
		}

		private static float circIn(float t, float b, float c, float d)
		{
			t /= d;
			// Max keeps the square root's argument from going negative, which would yield NaN once
			// t passes d.
			return -c * ((float)Math.Sqrt(Math.Max(0f, 1 - t * t)) - 1) + b;
		}

		public static float circOut(float t, float b, float c, float d)
		{
			t = t / d - 1;
			return c * (float)Math.Sqrt(Math.Max(0f, 1 - t * t)) + b;
		}

		private static float backIn(float t, float b, float c, float d)
		{
			const float s = 1.70158f;
			t /= d;
			// s sets the overshoot: (s + 1)t - s stays negative until t is about 0.63, so the
			// value first moves against c.
			return c * t * t * ((s + 1) * t - s) + b;
		}

		private static float bounceOut(float t, float b, float c, float d)
		{
			t /= d;
			if (t < 1 / 2.75f)
			{
				return c * (7.5625f * t * t) + b;
			}
			if (t < 2 / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return c * (7.5625f * t * t + 0.75f) + b;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return c * (7.5625f * t * t + 0.9375f) + b;
			}
			t -= 2.625f / 2.75f;
			return c * (7.5625f * t * t + 0.984375f) + b;
		}

		private static float bounceInOut(float t, float b, float c, float d)
		{
			if (t < d / 2)
			{
				// The first half plays bounceOut backwards at double speed over half of c, the
				// second forwards from the midpoint, so t = d/2 gives b + c/2.
				return (c - bounceOut(d - t * 2, 0, c, d)) * 0.5f + b;
			}
			return bounceOut(t * 2 - d, 0, c, d) * 0.5f + c * 0.5f + b;
		}
	}
}
