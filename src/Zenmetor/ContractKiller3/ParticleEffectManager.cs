/*
 * Lazily created singleton that hands out one ParticleEmitter per prefab. It instantiates the
 * prefab on the first request and returns that same instance for every later one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    [AddComponentMenu("CK3/Effects/Effect Manager")]
    public class ParticleEffectManager : MonoBehaviour
    {
        private static ParticleEffectManager _instance = null;
        public static ParticleEffectManager instance
        {
            get
            {
                // AddComponent runs Awake at once, which sets _instance and creates the dictionary
                // before GetParticleEmitter can use them.
                if (_instance == null)
                {
                    _instance = new GameObject("ParticleEffectManager").AddComponent<ParticleEffectManager>();
                }

                return _instance;
            }
        }

        private Dictionary<GameObject, ParticleEmitter> _particleEmitters;

        public ParticleEmitter GetParticleEmitter(GameObject prefab)
        {
            ParticleEmitter emitter;
            if (!_particleEmitters.TryGetValue(prefab, out emitter))
            {
                // The prefab is the key, so every effect using a prefab shares one emitter and its
                // particles.
                emitter = (Instantiate(prefab) as GameObject).GetComponent<ParticleEmitter>();
                _particleEmitters.Add(prefab, emitter);
            }

            return emitter;
        }

        private void Awake()
        {
            _particleEmitters = new Dictionary<GameObject, ParticleEmitter>();
            _instance = this;
        }

        /// <summary>
        /// Clearing the static reference makes the next access build a fresh manager.
        /// </summary>
        private void OnDestroy()
        {
            _particleEmitters = null;
            _instance = null;
        }
    }
}
