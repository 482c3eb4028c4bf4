// Stand-in for the Unity engine: audio clips, sources and the listener. They keep their settings;
// nothing is heard. A source reports playing from Play until its clip's length has passed.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int frequency { get; set; } = 44100;
	}

	public sealed class AudioSource : Behaviour
	{
		float m_StartTime = -1f;
		float m_PauseTime;
		bool m_Paused;

		float Now { get { return m_Paused ? m_PauseTime : Time.time; } }

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;

		public float time
		{
			get
			{
				if (m_StartTime < 0f)
					return 0f;
				float t = Mathf.Max(0f, Now - m_StartTime) * Mathf.Abs(pitch);
				float len = clip != null ? clip.length : 0f;
				return loop && len > 0f ? Mathf.Repeat(t, len) : Mathf.Min(t, len);
			}
			set { m_StartTime = Now - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f); }
		}

		public bool isPlaying
		{
			get
			{
				if (m_StartTime < 0f || m_Paused || clip == null)
					return false;
				return loop || (Time.time - m_StartTime) * Mathf.Abs(pitch) < clip.length;
			}
		}

		public void Play()
		{
			m_StartTime = Time.time;
			m_Paused = false;
		}

		public void Stop()
		{
			m_StartTime = -1f;
			m_Paused = false;
		}

		public void Pause()
		{
			if (m_Paused)
				return;
			m_PauseTime = Time.time;
			m_Paused = true;
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
