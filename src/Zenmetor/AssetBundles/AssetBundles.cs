/*
 * Keeps one IndexInfo per distinct URL list and serves asset loads from the indexes that have
 * finished loading. A cached bundle file named like the asset comes back as a TextAsset; otherwise
 * Resources is tried while any index is loaded.
 */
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
			// The URLs are joined in order, so the same URLs in another order get a separate index
			// with its own state.
			string key = string.Join("|", urls);
			IndexInfo index;
			if (!_indexes.TryGetValue(key, out index))
			{
				index = new IndexInfo(urls);
				_indexes.Add(key, index);
			}
			return index;
		}

		// A loaded bundle named as the asset's file holds that asset as text (a string table); other assets of the loaded
		// packs are read from Resources under their path.
		public static Object Load(string assetPath)
		{
			string bundle = _indexes.Values.Select(index => index.LoadedBundlePath(Path.GetFileName(assetPath))).FirstOrDefault(path => path != null);
			if (bundle != null)
			{
				return new TextAsset(File.ReadAllText(bundle));
			}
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
			// Drops the extension only when the last dot follows the last slash:
			// "Assets/UI/Resources/Icons/gun.png" gives "Icons/gun", while "a.b/c" stays whole.
			int dot = path.LastIndexOf('.');
			return dot > path.LastIndexOf('/') ? path.Substring(0, dot) : path;
		}
	}
}
