/*
 * Destroys its game object LifeTime seconds after it wakes; 0 removes it at once.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class AutoDestroyObject : MonoBehaviour
	{
		public float LifeTime = 0;

		void Awake()
		{
			Destroy(gameObject, LifeTime);
		}
	}
}
