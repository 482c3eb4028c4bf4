using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Zenmetor.AssetBundles
{
	public static class AssetBundles
	{
		private static readonly Dictionary<string, IndexInfo> _indexes = new Dictionary<string, IndexInfo>();

		public static string cachePath = Path.Combine(AJavaTools.GameInfo.GetExternalFilesPath(), "UnityCache", "Shared");

		public static IndexInfo GetOrCreateIndex(string[] urls)
		{
			string key = string.Join("|", urls);
			IndexInfo index;
			if (!_indexes.TryGetValue(key, out index))
			{
				index = new IndexInfo(urls);
				_indexes.Add(key, index);
			}
			return index;
		}

		public static Object Load(string assetPath)
		{
			return _indexes.Values.Any(index => index.isLoaded) ? Resources.Load(ResourcePath(assetPath)) : null;
		}

		private static string ResourcePath(string assetPath)
		{
			string path = assetPath.Replace('\\', '/');
			int resources = path.IndexOf("/Resources/");
			if (resources >= 0)
			{
				path = path.Substring(resources + "/Resources/".Length);
			}
			else if (path.StartsWith("Assets/"))
			{
				path = path.Substring("Assets/".Length);
			}
			int dot = path.LastIndexOf('.');
			return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
		}
	}
}
