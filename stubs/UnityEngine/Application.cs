// Stand-in for the Unity engine: Application (paths in the working directory, platform, level loading without
// scene files) and Handheld (movies are not played).
using System;
using System.IO;

namespace UnityEngine
{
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

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string version { get; set; } = "1.0";

		public static int targetFrameRate { get; set; } = -1;

		public static int loadedLevel { get; internal set; }

		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name, -1, false);
		}

		public static void LoadLevel(int index)
		{
			Engine.LoadLevel(null, index, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.LoadLevel(name, -1, true);
		}

		public static void LoadLevelAdditive(int index)
		{
			Engine.LoadLevel(null, index, true);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.SendToAll(m => m.OnApplicationQuit, null);
			PlayerPrefs.Save();
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return false;
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor)
		{
			return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full = 0,
		Minimal = 1,
		CancelOnInput = 2,
		Hidden = 3
	}

	public enum FullScreenMovieScalingMode
	{
		None = 0,
		AspectFit = 1,
		AspectFill = 2,
		Fill = 3
	}
}
