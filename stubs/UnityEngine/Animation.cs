// Stand-in for the Unity engine: legacy Animation and Mecanim Animator. They keep states and
// parameters; nothing is animated and no clip is reported playing.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip != null ? clip.length : 0f; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && GetState(value.name) == null)
					AddClip(value, value.name);
			}
		}

		public bool isPlaying { get { return false; } }

		AnimationState GetState(string name)
		{
			foreach (AnimationState state in m_States)
				if (state.name == name)
					return state;
			return null;
		}

		public AnimationState this[string name]
		{
			get
			{
				if (name == null)
					return null;
				// An unknown name adds a new state with no clip here, so Play on it returns true;
				// Unity returns null for an unknown name.
				return GetState(name) ?? Add(name, null);
			}
		}

		AnimationState Add(string name, AnimationClip clip)
		{
			AnimationState state = new AnimationState(name, clip);
			m_States.Add(state);
			return state;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = GetState(newName);
			if (state != null)
				m_States.Remove(state);
			Add(newName, clip);
		}

		public bool IsPlaying(string name)
		{
			return false;
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			state.time = 0f;
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			Play(animation, mode);
		}

		public void Stop()
		{
			foreach (AnimationState state in m_States)
				state.time = 0f;
		}

		public void Stop(string name)
		{
			AnimationState state = GetState(name);
			if (state != null)
				state.time = 0f;
		}

		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_States).GetEnumerator();
		}
	}

	public struct AnimatorStateInfo
	{
		internal float m_NormalizedTime;
		public int tagHash { get { return 0; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return 0f; } }

		public bool IsTag(string tag)
		{
			// tagHash is always 0 here, so IsTag holds only for a tag that hashes to 0; Unity
			// compares with the state's own tag.
			return Animator.StringToHash(tag) == tagHash;
		}
	}

	public struct AnimatorTransitionInfo
	{
		public int userNameHash { get { return 0; } }
		public float normalizedTime { get { return 0f; } }
	}

	public sealed class Animator : Behaviour
	{
		// Plain lists of engine structs, so that Instantiate gives the copy its own parameters.
		struct Parameter
		{
			public int id;
			public float value;
		}

		struct Layer
		{
			public int index;
			public float weight;
			public AnimatorStateInfo state;
		}

		List<Parameter> m_Parameters = new List<Parameter>();
		List<Layer> m_Layers = new List<Layer>();

		float Get(int id)
		{
			foreach (Parameter p in m_Parameters)
				if (p.id == id)
					return p.value;
			return 0f;
		}

		void Set(int id, float value)
		{
			for (int i = 0; i < m_Parameters.Count; i++)
			{
				if (m_Parameters[i].id == id)
				{
					m_Parameters[i] = new Parameter { id = id, value = value };
					return;
				}
			}
			// An unknown id becomes a new parameter here, where Unity warns and stores nothing;
			// every type shares one float slot, so any getter reads any setter's value.
			m_Parameters.Add(new Parameter { id = id, value = value });
		}

		int LayerIndex(int layer)
		{
			for (int i = 0; i < m_Layers.Count; i++)
				if (m_Layers[i].index == layer)
					return i;
			// Any index is created on first use, with weight 1 for layer 0 and 0 for others; in
			// Unity the layers come from the controller.
			m_Layers.Add(new Layer { index = layer, weight = layer == 0 ? 1f : 0f });
			return m_Layers.Count - 1;
		}

		public float speed { get; set; } = 1f;
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Quaternion deltaRotation { get { return Quaternion.identity; } }

		static uint[] s_Crc;

		public static int StringToHash(string name)
		{
			if (s_Crc == null)
			{
				uint[] table = new uint[256];
				for (uint i = 0; i < 256; i++)
				{
					uint c = i;
					for (int k = 0; k < 8; k++)
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[i] = c;
				}
				s_Crc = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
				crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)(crc ^ 0xFFFFFFFFu);
		}
		public void SetFloat(int id, float value) { Set(id, value); }

		public float GetFloat(int id) { return Get(id); }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Set(id, value); }

		public int GetInteger(int id) { return (int)Get(id); }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Set(id, value ? 1f : 0f); }

		public bool GetBool(int id) { return Get(id) != 0f; }
		public void SetTrigger(int id) { Set(id, 1f); }
		public void ResetTrigger(int id) { Set(id, 0f); }

		public void SetLayerWeight(int layerIndex, float weight)
		{
			int i = LayerIndex(layerIndex);
			Layer layer = m_Layers[i];
			layer.weight = weight;
			m_Layers[i] = layer;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return m_Layers[LayerIndex(layerIndex)].weight;
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return m_Layers[LayerIndex(layerIndex)].state;
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			return new AnimatorTransitionInfo();
		}

		public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
		{
		}

		public void SetLookAtPosition(Vector3 lookAtPosition)
		{
		}

		public void Update(float deltaTime)
		{
		}
	}
}
