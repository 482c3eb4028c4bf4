/*
 * Caches child particle systems and renderers in Awake and implements Play, Stop and SetVisible
 * over them. Play and Stop skip systems that are already in the requested state.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class WeaponSimpleVisualEffect : WeaponVisualEffect
    {
        protected ParticleSystem[] _particleSystems;
		protected Renderer[] _renderers;
		
		private void Awake()
		{
			// Without the include-inactive flag, systems under objects that are inactive at Awake
			// are not cached.
			_particleSystems = GetComponentsInChildren<ParticleSystem>();

			_renderers = GetComponentsInChildren<Renderer>();
		}

		public override void Play()
        {
        	foreach (ParticleSystem ps in _particleSystems)
        	{
        		if (!ps.isPlaying)
				{
					ps.Play();
				}
        	}
        }

        public override void Stop()
        {
        	foreach (ParticleSystem ps in _particleSystems)
        	{
        		if (ps.isPlaying)
				{
					ps.Stop();
				}
        	}
        }
		
		public override void SetVisible(bool visible)
		{
			foreach (Renderer r in _renderers)
			{
				r.enabled = visible;
			}
		}
	}
}
