/*
 * Test harness that seeds the random source, binds a muzzle effect, then replays it facing world
 * forward from this object's position every interval seconds, forever.
 */
using System.Collections;
using Zenmetor.GameplayUtils;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class MuzzleFlashEffectTest : MonoBehaviour
	{
		public MuzzleEffectConfig hitParticleEffect;
		public float interval;
		
		void Awake()
		{
            Rand.Init();
		}

		// Use this for initialization
		void Start()
		{
		    // prepare
		    hitParticleEffect.Use();

			StartCoroutine(PlayEffect());
		}

		IEnumerator PlayEffect()
		{
			while (true)
			{
                hitParticleEffect.Play(transform.position, Vector3.forward, 1);
				yield return new WaitForSeconds(interval);
			}
		}
	}
}
