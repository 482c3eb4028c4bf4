/*
 * Small effect components: markers, a lens effect holder, an explosion toggled by activation,
 * cached hit effects with a lifetime, a bullet trail pool per prefab, a laser sight with a timed
 * boost, and light setup for characters. HitEffect and BulletTrailManager reuse objects: hit
 * effects release themselves back to their cache when time runs out, and trails are handed out
 * again once their object is inactive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ObjectCache;

namespace Zenmetor.ContractKiller3
{
	public class AnimatedGeometry : MonoBehaviour
	{
	}

	public class LensEffect : MonoBehaviour
	{
		public GameObject EffectPrefab;
	}

	public class LensEffectsContainer : MonoBehaviour
	{
		public LensEffectConfig Config { get; private set; }
		public GameObject EffectPrefab { get; private set; }

		public void Init(LensEffectConfig config, GameObject effectPrefab)
		{
			Config = config;
			EffectPrefab = effectPrefab;
		}
	}

	public class ComplexExplosion : MonoBehaviour
	{
		public bool isExploded { get; private set; }

		public void Explode()
		{
			isExploded = true;
			gameObject.SetActive(true);
		}

		public void Rewind()
		{
			isExploded = false;
			gameObject.SetActive(false);
		}
	}

	public class HitEffect : CachedObject
	{
		public float LifeTime = 1f;

		private float _timeLeft;

		public void Activate(Vector3 point, Vector3 normal)
		{
			transform.position = point;
			// Keeps the previous rotation for a zero normal, since LookRotation needs a nonzero
			// direction.
			if (normal.sqrMagnitude > Mathf.Epsilon)
			{
				transform.rotation = Quaternion.LookRotation(normal);
			}
			_timeLeft = LifeTime;
		}

		private void Update()
		{
			_timeLeft -= Time.deltaTime;
			if (_timeLeft <= 0f)
			{
				ReleaseObject();
			}
		}
	}

	public class BulletTrailManager
	{
		private static BulletTrailManager _instance;

		private readonly Dictionary<GameObject, List<BulletTrail>> _pools = new Dictionary<GameObject, List<BulletTrail>>();

		public static BulletTrailManager instance
		{
			// Created lazily on first access.
			get { return _instance ?? (_instance = new BulletTrailManager()); }
		}

		public BulletTrail GetBulletTrail(GameObject prefab)
		{
			if (prefab == null)
			{
				return null;
			}
			List<BulletTrail> pool;
			if (!_pools.TryGetValue(prefab, out pool))
			{
				pool = new List<BulletTrail>();
				_pools.Add(prefab, pool);
			}
			// Drops trails whose objects were destroyed before looking for an inactive one to
			// reuse. When the prefab has no BulletTrail component, the new instance is not pooled
			// and null is returned.
			pool.RemoveAll(t => t == null);
			var trail = pool.Find(t => !t.gameObject.activeSelf);
			if (trail == null)
			{
				var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
				trail = go.GetComponent<BulletTrail>();
				if (trail != null)
				{
					pool.Add(trail);
				}
			}
			return trail;
		}
	}

	public class LaserSight : MonoBehaviour
	{
		private float _boostTimeLeft;
		private Action _onBoostFinished;

		public Func<Vector3> TargeterOverride { get; set; }
		public bool isOn { get; private set; }
		public bool isRayOn { get; private set; }
		public bool isBoosted { get; private set; }

		public void Switch(bool on)
		{
			isOn = on;
			isRayOn = on;
			// Turning the sight off also cancels any boost and its pending callback.
			if (!on)
			{
				isBoosted = false;
				_onBoostFinished = null;
			}
		}

		public void SwitchRay(bool on)
		{
			isRayOn = on;
		}

		/// <summary>
		/// A new boost replaces the previous callback without calling it.
		/// </summary>
		public void PlayBoost(float duration, Action onFinished)
		{
			isBoosted = true;
			_boostTimeLeft = duration;
			_onBoostFinished = onFinished;
		}

		/// <summary>
		/// Leaves the pending callback in place, so it still fires when the timer runs out.
		/// </summary>
		public void PlayUnBoost()
		{
			isBoosted = false;
		}

		private void Update()
		{
			if (_onBoostFinished == null)
			{
				return;
			}
			_boostTimeLeft -= Time.deltaTime;
			if (_boostTimeLeft <= 0f)
			{
				// Clears the callback before invoking it, so it runs once even if it starts a new
				// boost.
				var onFinished = _onBoostFinished;
				_onBoostFinished = null;
				onFinished();
			}
		}
	}

	public class CharacterLightDataCollector : LightDataCollector
	{
		private readonly List<LightDistStruct> _lights = new List<LightDistStruct>();

		public Unit AffectedUnit { get; private set; }

		public void SetAffectedUnit(Unit unit)
		{
			AffectedUnit = unit;
			_lights.Clear();
			// Rebuilds the list on each call from the lights active at that moment, each built
			// with 0.
			foreach (var light in NGUITools.FindActive<Light>())
			{
				_lights.Add(new LightDistStruct(light, 0));
			}
		}

		public override List<LightDistStruct> GetLights()
		{
			return _lights;
		}
	}

	public class CharacterRealLightSetup : RealLightSetup
	{
		protected override void Awake()
		{
			// Removes itself when the quality's shader LOD is 100 or lower.
			if (Env.qualitySettings.Quality.currentQuality.shadersLod <= 100)
			{
				Destroy(this);
			}
		}

		public void Init()
		{
			CloneMaterials();
		}
	}
}
