/*
 * A process-wide registry that creates one Cache per prefab on first request and returns that same
 * Cache afterwards, so every caller shares a single pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ObjectCache
{
	public class ObjectCacheManager
	{
		public static readonly ObjectCacheManager instance = new ObjectCacheManager();

		private readonly Dictionary<GameObject, CachedObject.Cache> _caches = new Dictionary<GameObject, CachedObject.Cache>();

		public CachedObject.Cache GetCache(GameObject prefab)
		{
			CachedObject.Cache cache;
			if (!_caches.TryGetValue(prefab, out cache))
			{
				cache = new CachedObject.Cache(prefab);
				_caches[prefab] = cache;
			}
			return cache;
		}
	}
}
