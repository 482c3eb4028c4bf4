// Stand-in for the Unity engine: ParticleSystem. It keeps its settings and play state and
// advances its time on Simulate; no particles are simulated or drawn.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			Vector3 m_Position;
			Vector3 m_Velocity;
			Vector3 m_AxisOfRotation;
			float m_Rotation;
			float m_Size;
			Color32 m_Color;
			uint m_RandomSeed;
			float m_Lifetime;
			float m_StartLifetime;

			public Vector3 position { get { return m_Position; } set { m_Position = value; } }
			public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
			public float rotation { get { return m_Rotation; } set { m_Rotation = value; } }
			public float size { get { return m_Size; } set { m_Size = value; } }
			public Color32 color { get { return m_Color; } set { m_Color = value; } }
			public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; } }
			public float lifetime { get { return m_Lifetime; } set { m_Lifetime = value; } }
			public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
		}

		bool m_Playing;
		bool m_Paused;

		public float time { get; set; }
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public bool enableEmission { get; set; } = true;
		/// <summary>
		/// Always 0 in this stub, since no particles exist; Unity reports the number of live
		/// particles.
		/// </summary>
		public int particleCount { get { return 0; } }
		public bool isPlaying { get { return m_Playing && !m_Paused; } }

		public void Play(bool withChildren = true)
		{
			if (!m_Playing)
				time = 0f;
			m_Playing = true;
			m_Paused = false;
			ForChildren(withChildren, ps => ps.Play(false));
		}

		public void Pause(bool withChildren = true)
		{
			m_Paused = true;
			ForChildren(withChildren, ps => ps.Pause(false));
		}

		public void Stop(bool withChildren = true)
		{
			m_Playing = false;
			m_Paused = false;
			time = 0f;
			ForChildren(withChildren, ps => ps.Stop(false));
		}

		/// <summary>
		/// This only recurses to the children; Unity also removes all live particles, which this
		/// stub never has.
		/// </summary>
		public void Clear(bool withChildren = true)
		{
			ForChildren(withChildren, ps => ps.Clear(false));
		}

		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			if (restart)
				time = 0f;
			time += t;
			if (loop)
				time = duration > 0f ? Mathf.Repeat(time, duration) : 0f;
			else if (time >= duration)
			{
				time = duration;
				m_Playing = false;
			}
			m_Paused = true;
			ForChildren(withChildren, ps => ps.Simulate(t, false, restart));
		}

		/// <summary>
		/// The particle is discarded here; Unity emits it into the system.
		/// </summary>
		public void Emit(Particle particle)
		{
		}

		void ForChildren(bool withChildren, System.Action<ParticleSystem> action)
		{
			if (!withChildren || (object)gameObject == null)
				return;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				if (ps != this)
					action(ps);
		}
	}
}
