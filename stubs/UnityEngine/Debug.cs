// Stand-in for the Unity engine: Debug, writing to the console (errors and exceptions to stderr); drawing is a no-op.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Logs go to the console and errors to standard error; DrawLine and DrawRay draw nothing,
	/// unlike Unity's scene-view lines.
	/// </summary>
	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;

		static void Write(string kind, object message)
		{
			var text = (kind.Length > 0 ? kind + ": " : string.Empty) + (message ?? "Null");
			if (kind == "Error" || kind == "Exception")
				Console.Error.WriteLine(text);
			else
				Console.WriteLine(text);
		}

		public static void Log(object message)
		{
			Write(string.Empty, message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write(string.Empty, string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception", exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}
	}
}
