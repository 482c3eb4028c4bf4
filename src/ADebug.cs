/*
 * Gates Unity console logging behind a flag set once by Init: messages pass through only in debug
 * builds or when a marker file or folder exists at the external storage root.
 */
using System;

public static class ADebug
{
    private static string _rootPath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", "") + ".gludebug";
    private static bool _allowDebugLogs { get; set; }

    public static void Init()
    {
        // Until Init runs, the flag stays false and every call is silently dropped.
        _allowDebugLogs = UnityEngine.Debug.isDebugBuild || System.IO.File.Exists(_rootPath) || System.IO.Directory.Exists(_rootPath);
    }

    public static void Log(string message)
    {
        if (_allowDebugLogs)
            UnityEngine.Debug.Log(message);
    }

    public static void Warning(string message)
    {
        if (_allowDebugLogs)
            UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        if (_allowDebugLogs)
            UnityEngine.Debug.LogError(message);
    }
}
