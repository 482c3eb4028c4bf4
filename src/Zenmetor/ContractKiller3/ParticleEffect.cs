/*
 * Emits particles continuously from this object's position and forward direction at each
 * sub-effect's emission rate. When no config is set, it picks one by quality. Emission is
 * fractional: a per-sub-effect counter adds rate times frame time and emits one particle per whole
 * unit.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    [AddComponentMenu("CK3/Effects/Particle Effect")]
    public class ParticleEffect : MonoBehaviour
    {
        public ParticleEffectConfig particleEffectConfig;
        public ParticleEffectConfig particleEffectConfigHiQuality;
        public ParticleEffectConfig particleEffectConfigLowQuality;
        public GraphicsQuality.Quality hiQualityThreshold;

        private Vector3 _position;
        private Vector3 _direction;

		private float[] _emissionCounters;

        public new Transform transform { get; private set; }

        private void Awake()
        {
            if (particleEffectConfig == null)
            {
                // A threshold better than the current quality selects the low-quality config.
                if (Env.qualitySettings.Quality.IsBetterThanCurrent(hiQualityThreshold))
                {
                    particleEffectConfig = particleEffectConfigLowQuality;
                }
                else
                {
                    particleEffectConfig = particleEffectConfigHiQuality;
                }    
            }

            transform = base.transform;
			particleEffectConfig.Use();

			_emissionCounters = new float[particleEffectConfig.subEffects.Length];
        }

		private void Start () 
		{
			// Position and direction are cached and refreshed only when hasChanged is set, and
			// this component clears the flag after reading it.
			_position = transform.position;
			_direction = transform.forward;
			transform.hasChanged = false;
		}
		
		private void Update () 
		{
			if(transform.hasChanged)
			{
				_position = transform.position;
				_direction = transform.forward;
				transform.hasChanged = false;
			}
			
			var deltaTime = Time.deltaTime;

			var subEffects = particleEffectConfig.subEffects;
			for(int ii = 0, jj = _emissionCounters.Length; ii != jj; ++ii)
			{
			    var subEffect = subEffects[ii];
				
                // For example, rate 30 at dt 0.05 adds 1.5: one particle is emitted now and 0.5
                // carries over to the next frame.
                float counter = _emissionCounters[ii] + subEffect.emissionRate * deltaTime;
				for(; counter >= 1.0f; --counter)
				{
					particleEffectConfig.Emit(subEffect, _position, _direction);
				}
				_emissionCounters[ii] = counter;
			}
		}
    }
}
