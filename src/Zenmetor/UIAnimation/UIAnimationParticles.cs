/*
 * Plays a particle prefab under the UI camera and steps its particle systems by hand. OnPlay marks
 * the animation looped and running; the first update instantiates the assigned prefab, or else the
 * one loaded from prefabPath in Resources, parents it to the camera that renders its layer and
 * pauses every child system. Later updates simulate each system by the frame's delta until none is
 * inside its duration or has live particles, then stop, and OnStop destroys the instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public class UIAnimationParticles : UIAnimation
	{
		public string prefabPath;
		public GameObject prefab;
		private GameObject _spawnedObject;

		[Compact]
		public Vector3 localShift;
		[Compact]
		public Vector3 localRotation;

		private bool _isRunning;
		private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

		public UIAnimationParticles Setup(string path)
		{
			prefabPath = path;
			return this;
		}

		protected override void OnPlay()
		{
			looped = true;
			_isRunning = true;
		}

		protected override void OnUpdate(float factor)
		{
			if (!_isRunning)
			{
				return;
			}

			if (_spawnedObject == null)
			{
				_spawnedObject = Instantiate(prefab != null ? prefab : Resources.Load(prefabPath)) as GameObject;
				var camera = NGUITools.FindCameraForLayer(_spawnedObject.layer);
				if (camera == null)
				{
					// When no camera renders the instance's layer, the first registered UICamera
					// is taken and the instance is moved onto that camera's layer.
					camera = UICamera.list[0].gameObject.GetComponent<Camera>(); 
					NGUITools.SetLayer(_spawnedObject, camera.gameObject.layer);
				}

				if (camera != null)
				{
					_spawnedObject.transform.parent = camera.transform;
					_spawnedObject.transform.position = transform.position;
					_spawnedObject.transform.localRotation = Quaternion.Euler(localRotation);
					_spawnedObject.transform.localPosition += localShift;
				}

				_particleSystems.Clear();
				foreach (var particleSystem in _spawnedObject.GetComponentsInChildren<ParticleSystem>(true))
				{
					particleSystem.renderer.material.renderQueue = 4000;
					particleSystem.Play();
					// Play followed by Pause leaves each system to be advanced only by the
					// Simulate calls below.
					particleSystem.Pause();
					_particleSystems.Add(particleSystem);
				}	
			}

			bool isStillRunning = false;
			foreach (var ps in _particleSystems)
			{
				if (ps != null)
				{
					if (ps.time < ps.duration || ps.particleCount > 0)
					{
						// The delta follows the animation's ignoreTimeScale setting, so particles
						// keep moving while time scale is zero when that flag is set.
						ps.Simulate(this.ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime, false, false);
						isStillRunning = true;
					}
				}
			}

			if (!isStillRunning)
			{
				_isRunning = false;
				Stop();
			}

		}

		protected override void OnStop()
		{
			if (_spawnedObject != null)
			{
				Destroy(_spawnedObject);
				_spawnedObject = null;
			}
			_particleSystems.Clear();
		}
	}
}
