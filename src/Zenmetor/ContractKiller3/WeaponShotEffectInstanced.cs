/*
 * Shows each shot by activating a pooled prefab instance at the muzzle. A coroutine returns the
 * instance to the pool after TimeToLive. Init pre-fills the pool, and a new instance is created
 * whenever the pool is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class WeaponShotEffectInstanced : WeaponShotEffect
    {
        private const int EFFECT_CACHE_COUNT = 5;

        public GameObject EffectPrefab;
        public float TimeToLive;

        private List<GameObject> _pool = new List<GameObject>();

        /// <summary>
        /// The object is deactivated and its particle systems are cleared and rewound, so a reused
        /// instance starts fresh.
        /// </summary>
        IEnumerator ReclaimEffect(GameObject obj, float TimeToLive) 
        {
            yield return new WaitForSeconds(TimeToLive);
            _pool.Add(obj);
            ParticleSystem[] systems = obj.GetComponentsInChildren<ParticleSystem>();
            obj.SetActive(false);
            for (int i = 0; i < systems.Length; i++)
            {
                systems[i].Clear();
                systems[i].time = 0;
            }
        }

        public override void Init(float projectileSpeed)
        {
            for (int i = 0; i < EFFECT_CACHE_COUNT; i++)
            {
                var obj = Instantiate(EffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                obj.SetActive(false);
                // A zero wait still returns each instance to the pool through the coroutine, so
                // the pool fills only after the coroutines resume.
                StartCoroutine(ReclaimEffect(obj, 0));
            }
        }

        public override void DrawTracer(Vector3 position, Vector3 direction, float distance)
        {
            GameObject obj = null;
            // With the pool empty a new instance is made, so the pool can grow beyond
            // EFFECT_CACHE_COUNT when many tracers are live at once.
            if (_pool.Count == 0)
            {
                obj = Instantiate(EffectPrefab, position, Quaternion.LookRotation(direction)) as GameObject;
            }
            else
            {
                obj = _pool[0];
                _pool.RemoveAt(0);
            }
            obj.SetActive(true);
            obj.transform.position = position;
            obj.transform.rotation = Quaternion.LookRotation(direction);
            // Every drawn tracer is reclaimed after TimeToLive; HideTracer does not cut this
            // short.
            StartCoroutine(ReclaimEffect(obj, TimeToLive));
        }

        public override void HideTracer()
        {
        }
    }
}
