/*
 * Tracks sound effects as reference-counted entries keyed by resource path, each holding its clip
 * and its live instances. Playback state is kept as flags plus a start time measured with
 * Time.time. GetEffect loads a clip once per path and counts a reference. Dispose on an effect or
 * an instance removes the entry once no references and no instances remain. Pausing is recorded
 * per AudioType, so an instance started while its type is paused begins paused. Init must run
 * first, since Instance is null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.SoundManager.Internals;

namespace Zenmetor.SoundManager
{
	public enum AudioType
	{
		SFX,
		GUI,
		Fx,
		EFFECT,
	}

	public interface ISoundEffect : IDisposable
	{
		ISoundEffectInstance SpawnInstance();
		void Play();
		void Play(Vector3 position);
	}

	public interface ISoundEffectInstance : IDisposable
	{
		Vector3 position { get; set; }
		bool isPlaying { get; }
		void Play();
		void Stop();
	}

	public class SoundManager
	{
		private static SoundManager _instance;

		private readonly IResourceLoader _loader;
		private readonly Dictionary<string, SoundEffect> _effects = new Dictionary<string, SoundEffect>();
		private readonly HashSet<AudioType> _paused = new HashSet<AudioType>();

		public static SoundManager Instance
		{
			get { return _instance; }
		}

		public static void Init()
		{
			if (_instance == null)
			{
				_instance = new SoundManager(new ResourceLoader());
			}
		}

		private SoundManager(IResourceLoader loader)
		{
			_loader = loader;
			// Both volumes start at full.
			VolumeMusic = 1f;
			VolumeSounds = 1f;
		}

		public float VolumeMusic { get; set; }
		public float VolumeSounds { get; set; }

		public ISoundEffect GetEffect(string cfgPath)
		{
			if (string.IsNullOrEmpty(cfgPath))
			{
				return null;
			}
			SoundEffect effect;
			if (!_effects.TryGetValue(cfgPath, out effect))
			{
				// A failed load gives a null clip, and the effect is still cached and returned.
				effect = new SoundEffect(this, cfgPath, _loader.Load(cfgPath, typeof(AudioClip)) as AudioClip);
				_effects.Add(cfgPath, effect);
			}
			// Each GetEffect call needs one matching Dispose, and the count is kept per path.
			effect.references++;
			return effect;
		}

		public ISoundEffectInstance GetEffectInstance(string soundId)
		{
			var effect = GetEffect(soundId);
			if (effect == null)
			{
				return null;
			}
			// The reference taken by GetEffect is dropped at once; the spawned instance keeps the
			// effect in the dictionary until the instance itself is disposed.
			var instance = effect.SpawnInstance();
			effect.Dispose();
			return instance;
		}

		public bool IsPaused(AudioType type)
		{
			return _paused.Contains(type);
		}

		public void PauseSoundSystem(float fadeTime)
		{
			// Pauses each AudioType in turn.
			foreach (AudioType type in Enum.GetValues(typeof(AudioType)))
			{
				PauseSoundSystem(fadeTime, type);
			}
		}

		public void PauseSoundSystem(float fadeTime, AudioType type)
		{
			// Add returns false for a type that is already paused, so a repeated pause does
			// nothing.
			if (_paused.Add(type))
			{
				foreach (var effect in _effects.Values)
				{
					effect.SetPaused(type, true);
				}
			}
		}

		public void ResumeSoundSystem(float fadeTime)
		{
			foreach (AudioType type in Enum.GetValues(typeof(AudioType)))
			{
				ResumeSoundSystem(fadeTime, type);
			}
		}

		public void ResumeSoundSystem(float fadeTime, AudioType type)
		{
			if (_paused.Remove(type))
			{
				foreach (var effect in _effects.Values)
				{
					effect.SetPaused(type, false);
				}
			}
		}

		/// <summary>
		/// Removes only the dictionary entry, so a later GetEffect for the same path loads the clip
		/// again.
		/// </summary>
		private void ReleaseEffect(SoundEffect effect)
		{
			_effects.Remove(effect.id);
		}

		private class SoundEffect : ISoundEffect
		{
			private readonly SoundManager _manager;
			private readonly List<SoundEffectInstance> _instances = new List<SoundEffectInstance>();

			public readonly string id;
			public readonly AudioClip clip;
			/// <summary>
			/// Never assigned elsewhere, so every effect is SFX and only pausing SFX reaches
			/// existing instances.
			/// </summary>
			public readonly AudioType type = AudioType.SFX;
			public int references;

			public SoundEffect(SoundManager manager, string id, AudioClip clip)
			{
				_manager = manager;
				this.id = id;
				this.clip = clip;
			}

			public ISoundEffectInstance SpawnInstance()
			{
				var instance = new SoundEffectInstance(this);
				_instances.Add(instance);
				return instance;
			}

			public void Play()
			{
				Play(Vector3.zero);
			}

			public void Play(Vector3 position)
			{
				// Finished one-shots are pruned on each Play; reading isPlaying is what marks them
				// finished.
				_instances.RemoveAll(i => i.oneShot && !i.isPlaying);
				// One-shots are never returned to callers, so this pruning is the only way they
				// leave the list.
				var instance = new SoundEffectInstance(this) { oneShot = true, position = position };
				_instances.Add(instance);
				instance.Play();
			}

			public bool paused
			{
				get { return _manager.IsPaused(type); }
			}

			public float volume
			{
				get { return _manager.VolumeSounds; }
			}

			public void SetPaused(AudioType pausedType, bool isPaused)
			{
				if (pausedType != type)
				{
					return;
				}
				foreach (var instance in _instances)
				{
					instance.SetPaused(isPaused);
				}
			}

			public void Release(SoundEffectInstance instance)
			{
				_instances.Remove(instance);
				// The effect stays registered while either a caller reference or a live instance
				// remains.
				if (references <= 0 && _instances.Count == 0)
				{
					_manager.ReleaseEffect(this);
				}
			}

			public void Dispose()
			{
				// Extra Dispose calls can push the count below zero; the <= 0 test still counts
				// the effect as released.
				references--;
				if (references <= 0 && _instances.Count == 0)
				{
					_manager.ReleaseEffect(this);
				}
			}
		}

		private class SoundEffectInstance : ISoundEffectInstance
		{
			private SoundEffect _effect;
			private bool _playing;
			private bool _paused;
			private float _startTime;

			public bool oneShot;

			public SoundEffectInstance(SoundEffect effect)
			{
				_effect = effect;
			}

			public Vector3 position { get; set; }

			public bool isPlaying
			{
				get
				{
					// A one-shot ends once its clip length has passed since Play, so a 2 s clip
					// started at t=10 reports playing until t=12. Instances that are not one-shots
					// never end by themselves.
					if (_playing && !_paused && oneShot && _effect.clip != null && Time.time - _startTime >= _effect.clip.length)
					{
						_playing = false;
					}
					return _playing && !_paused;
				}
			}

			public void Play()
			{
				// A disposed instance or zero volume makes Play do nothing, so isPlaying stays
				// false.
				if (_effect == null || _effect.volume <= 0f)
				{
					return;
				}
				// The instance picks up the current pause state of its type when it starts.
				_paused = _effect.paused;
				_playing = true;
				_startTime = Time.time;
			}

			public void Stop()
			{
				_playing = false;
			}

			public void SetPaused(bool paused)
			{
				_paused = paused;
			}

			public void Dispose()
			{
				Stop();
				if (_effect != null)
				{
					// Detaching the effect makes later Play calls on this instance do nothing.
					_effect.Release(this);
					_effect = null;
				}
			}
		}
	}
}
