// Stand-in for the AJavaTools Android Java bridge: paths are folders under the working directory, build info is set by the host.
using System;
using System.IO;

namespace AJavaTools
{
	public static class GameInfo
	{
		public static string versionName = "1.0.0";

		public static string GetFilesPath()
		{
			return Folder("files");
		}

		public static string GetExternalFilesPath()
		{
			return Folder("external");
		}

		public static string GetVersionName()
		{
			return versionName;
		}

		private static string Folder(string name)
		{
			string path = Path.Combine(Directory.GetCurrentDirectory(), "GameData", name);
			Directory.CreateDirectory(path);
			return path;
		}
	}

	public static class Properties
	{
		public static string buildType = "Google";

		public static string GetBuildType()
		{
			return buildType;
		}

		public static bool IsBuildGoogle()
		{
			return IsBuild("Google");
		}

		public static bool IsBuildAmazon()
		{
			return IsBuild("Amazon");
		}

		public static bool IsBuildTStore()
		{
			return IsBuild("TStore");
		}

		private static bool IsBuild(string type)
		{
			return string.Equals(buildType, type, StringComparison.OrdinalIgnoreCase);
		}
	}

	public static class UI
	{
		public static string GetString(string name, string defaultValue)
		{
			return defaultValue;
		}

		public static void ShowAlert(string title, string message, string button)
		{
			UnityEngine.Debug.Log("AJavaTools alert: " + title + ": " + message);
		}

		public static void StopIndeterminateProgress()
		{
		}
	}

	public static class Util
	{
		public static bool IsFirstLaunchThisVersion()
		{
			string marker = Path.Combine(GameInfo.GetFilesPath(), "launched_" + GameInfo.GetVersionName());
			if (File.Exists(marker))
			{
				return false;
			}
			File.WriteAllText(marker, string.Empty);
			return true;
		}
	}
}
