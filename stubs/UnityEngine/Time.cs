// Stand-in for the Unity engine: Time. Advanced by Engine.RunFrame; every clock (realtimeSinceStartup included)
// runs on the frames' delta times, so a host that runs frames faster than real time sees consistent time.
using System;

namespace UnityEngine
{
	public static class Time
	{
		static float timeValue, deltaTimeValue, fixedTimeValue;
		static float fixedDeltaTimeValue = 0.02f;
		internal static bool inFixedStep;
		internal static float levelLoadTime;

		public static float time
		{
			get { return inFixedStep ? fixedTimeValue : timeValue; }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTimeValue : deltaTimeValue; }
		}

		public static float fixedTime
		{
			get { return fixedTimeValue; }
			internal set { fixedTimeValue = value; }
		}

		public static float fixedDeltaTime
		{
			get { return fixedDeltaTimeValue; }
			set { fixedDeltaTimeValue = value; }
		}

		public static float unscaledDeltaTime { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float realtimeSinceStartup { get; private set; }

		public static float smoothDeltaTime { get; private set; }

		public static float timeScale { get; set; } = 1f;

		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		public static int frameCount { get; private set; }

		public static float timeSinceLevelLoad
		{
			get { return time - levelLoadTime; }
		}

		/// <summary>
		/// dt goes into deltaTime and time exactly as given: nothing here caps it at
		/// maximumDeltaTime, though Unity keeps Time.deltaTime at or below that value.
		/// </summary>
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			deltaTimeValue = dt * timeScale;
			timeValue += deltaTimeValue;
			smoothDeltaTime = frameCount == 1 ? deltaTimeValue : smoothDeltaTime + (deltaTimeValue - smoothDeltaTime) * 0.2f;
		}

		internal static void Reset()
		{
			timeValue = deltaTimeValue = fixedTimeValue = levelLoadTime = 0f;
			fixedDeltaTimeValue = 0.02f;
			unscaledDeltaTime = unscaledTime = realtimeSinceStartup = smoothDeltaTime = 0f;
			timeScale = 1f;
			maximumDeltaTime = 1f / 3f;
			frameCount = 0;
			inFixedStep = false;
		}
	}
}
