// Stand-in for the content (configs and asset bundles) server: answers a URL with the file at the same path under a local
// folder: ContentServer/Content/ beside this file, copied to the build output.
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
		string full = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
		return File.Exists(full) ? full : Path.Combine(root, Path.GetFileName(path));
	}

	public static byte[] Get(string url)
	{
		string path = PathOf(url);
		bool found = File.Exists(path);
		UnityEngine.Debug.Log("ContentServer GET " + url + (found ? " -> " + path : " -> 404"));
		return found ? File.ReadAllBytes(path) : null;
	}
}
