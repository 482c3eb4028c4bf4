/*
 * Pools instances of a prefab that carries a CachedObject component. Each instance's _cache links
 * it back to the Cache that created it, and ReleaseObject deactivates the instance and returns it
 * there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ObjectCache
{
	public class CachedObject : MonoBehaviour
	{
		private Cache _cache;

		public void ReleaseObject()
		{
			gameObject.SetActive(false);
			// An object that no Cache created is only deactivated.
			if (_cache != null)
			{
				_cache.free.Push(this);
			}
		}

		public class Cache
		{
			private readonly GameObject _prefab;
			internal readonly Stack<CachedObject> free = new Stack<CachedObject>();

			public Cache(GameObject prefab)
			{
				_prefab = prefab;
			}

			public CachedObject RetainObject()
			{
				// An object destroyed after its release compares equal to null in Unity, so a
				// fresh instance is made instead.
				CachedObject obj = free.Count > 0 ? free.Pop() : null;
				if (obj == null)
				{
					GameObject go = (GameObject)Object.Instantiate(_prefab);
					obj = go.GetComponent<CachedObject>();
					obj._cache = this;
				}
				obj.gameObject.SetActive(true);
				return obj;
			}
		}
	}
}
