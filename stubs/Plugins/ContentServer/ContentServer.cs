// Stand-in for the content (configs and asset bundles) server: answers a URL with the file at the same path under a local
// folder: ContentServer/Content/ beside this file, copied to the build output (a URL without scheme is a path from there).
// The configs lie under the DEV endpoint's path (EndPointData), the packs at the top, where the offline build names them
// ("<pack>.version") and ABTesting.xml's bundles points: a pack is its index "<pack>.version" (lines as IndexInfo reads them)
// and the bundles it lists; super_pack.xml gives each pack's index SHA-1 as its Hash.
using System;
using System.IO;

public static class ContentServer
{
	public static string root = Path.Combine(AppContext.BaseDirectory, "ContentServer", "Content");

	public static string PathOf(string url)
	{
		string path = url;
		int scheme = path.IndexOf("://", StringComparison.Ordinal);
		if (scheme >= 0)
		{
			path = path.Substring(scheme + 3);
			int slash = path.IndexOf('/');
			path = slash >= 0 ? path.Substring(slash + 1) : string.Empty;
		}
		int query = path.IndexOfAny(new[] { '?', '#' });
		if (query >= 0)
		{
			path = path.Substring(0, query);
		}
		return Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
	}

	public static byte[] Get(string url)
	{
		string path = PathOf(url);
		bool found = File.Exists(path);
		UnityEngine.Debug.Log("ContentServer GET " + url + (found ? " -> " + path : " -> 404"));
		return found ? File.ReadAllBytes(path) : null;
	}
}
