/*
 * Describes a continuously emitted particle effect as sub-effects. Use binds each one to a shared
 * ParticleEmitter, and Emit then fires one particle at a time. Emit derives every per-particle
 * value from one random draw and scatters the direction around the given axis by the sub-effect's
 * dispersion.
 */
using System;
using Zenmetor.GameplayUtils;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
    public class ParticleEffectConfig : ScriptableObject 
    {
        public SubEffect[] subEffects;	
		
		/// <summary>
		/// Stops at the first sub-effect that is already bound, leaving any later ones as they are.
		/// Call this before Emit, since effect is null until then.
		/// </summary>
		public void Use()
		{
			var particleEffectManager = ParticleEffectManager.instance;

			for(int ii = 0, jj = subEffects.Length; ii != jj; ++ii)
			{
			    var subEffect = subEffects[ii];

			    if (!subEffect.Init(particleEffectManager))
			        return;
			}
		}
		
		public void Emit(SubEffect subEffect, Vector3 pos, Vector3 direction) 
		{            
			// One draw sets offset, speed, rotation, size and lifetime together and seeds the
			// particle, so they all scale in step; the direction uses separate UnityEngine.Random
			// draws.
			uint rand = Rand.instance.uintValue;
			var rnd01 = Rand.GetFloatValue(rand);

			var dir = GetRandomDirection(direction, subEffect.dispersion);

			var effect = subEffect.effect;
            // The spawn point lies along the dispersed direction; offsetMin 0.1, offsetRange 0.2
            // and rnd01 0.5 place it 0.2 from pos.
            effect.particle.position = pos + dir * (subEffect.offsetMin + subEffect.offsetRange * rnd01);
            effect.particle.velocity = dir * (subEffect.speedMin + subEffect.speedRange * rnd01);
			effect.particle.rotation = subEffect.startRotationMin + subEffect.startRotationRange * rnd01;
			effect.particle.size = subEffect.sizeMin + subEffect.sizeRange * rnd01;
			effect.particle.color = subEffect.color;
			effect.particle.randomSeed = rand;
			effect.particle.startLifetime = effect.particle.lifetime = subEffect.lifetimeMin + subEffect.lifetimeRange * rnd01;
            effect.Emit();            
		}
		
		//Returns the axis offset randomly by up to half the dispersion on each component, normalized
		private Vector3 GetRandomDirection(Vector3 axis, float dispersion) 
		{
			float halfAngle = dispersion * 0.5f;

			// Each component gets an independent offset in [-dispersion/2, dispersion/2].
			// Dispersion 0 returns the normalized axis, and a zero axis with zero dispersion gives
			// the zero vector.
			Vector3 offset = new Vector3(
				UnityEngine.Random.value * dispersion - halfAngle,
				UnityEngine.Random.value * dispersion - halfAngle,
				UnityEngine.Random.value * dispersion - halfAngle);

            return (axis + offset).normalized;
		}

        [Serializable]
        public class SubEffect
		{
            [SerializeField]
            private GameObject _effectPrefab;
            /// <summary>
            /// Not serialized, so it is null after load until Init binds it.
            /// </summary>
            private ParticleEmitter _effect;            
			[SerializeField]
			private float _emissionRate;
			[SerializeField]
			private float _startRotationMin;
			[SerializeField]
			private float _startRotationRange;
			[SerializeField]
			private float _speedMin;
			[SerializeField]
			private float _speedRange;
			[SerializeField]
			private float _sizeMin;
			[SerializeField]
			private float _sizeRange;
			[SerializeField]
			private float _lifetimeMin;
			[SerializeField]
			private float _lifetimeRange;
			[SerializeField]
			private float _offsetMin;
			[SerializeField]
			private float _offsetRange;
			[SerializeField]
			private float _dispersion;
			[SerializeField]
			private Vector3[] _qualityEmissionSizeLifetimeFactors;
			[SerializeField]
			private Color32 _color = new Color32(255, 255, 255, 255);

            public ParticleEmitter effect
            {
                get { return _effect; }
            }
			
			public float startRotationMin
			{
				get { return _startRotationMin; }
			}

			public float startRotationRange
			{
				get { return _startRotationRange; }
			}

			public float speedMin
			{
				get { return _speedMin; }
			}

			public float speedRange
			{
				get { return _speedRange; }
			}

			public float offsetMin
			{
				get { return _offsetMin; }
			}

			public float offsetRange
			{
				get { return _offsetRange; }
			}

			public Color32 color
			{
				get { return _color; }
			}

			public float dispersion
			{
				get { return _dispersion; }
			}

			public float emissionRate
			{
				get { return _emissionRate; }
			}

			public float sizeMin
			{
				get { return _sizeMin; }
			}

			public float sizeRange
			{
				get { return _sizeRange; }
			}

			public float lifetimeMin
			{
				get { return _lifetimeMin; }
			}

			public float lifetimeRange
			{
				get { return _lifetimeRange; }
			}
       
            /// <summary>
            /// Returns false when already bound, without rebinding, which ends Use's loop;
            /// otherwise it fetches the prefab's shared emitter.
            /// </summary>
            public bool Init(ParticleEffectManager effectManager)
            {
                if (_effect != null)
                    return false;

                _effect = effectManager.GetParticleEmitter(_effectPrefab);

                return true;
            }
        }
    }
}
