// Stand-in for the Unity engine: Application (paths in the working directory, level loading without
// scene files) and Handheld (movies are not played).
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Paths lie under the working directory, and persistentDataPath and temporaryCachePath create
	/// their folder on each read. isPlaying is always true, and OpenURL only logs the address,
	/// where Unity opens it.
	/// </summary>
	public static class Application
	{
		public static string persistentDataPath
		{
			get { return Folder("PersistentData"); }
		}

		public static string temporaryCachePath
		{
			get { return Folder("TemporaryCache"); }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(dataPath, "StreamingAssets"); }
		}

		static string Folder(string name)
		{
			var path = Path.Combine(Directory.GetCurrentDirectory(), name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static int loadedLevel { get; internal set; }

		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name, -1, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.LoadLevel(name, -1, true);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public static class Handheld
	{
		/// <summary>
		/// Only logs the path: no movie plays, and false is returned.
		/// </summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return false;
		}
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2,
		Hidden = 3
	}

	public enum FullScreenMovieScalingMode
	{
		AspectFill = 2,
	}
}
