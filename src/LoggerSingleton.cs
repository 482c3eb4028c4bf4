/*
 * Static logging front end per type argument: each closed LoggerSingleton<T> has its own _instance
 * and _name, the name starting as T's type name. Every level method goes through Write, which
 * creates one T on first use and then passes level, name and message to Logging.Write.
 */
using System;

public class LoggerSingleton<T>
{
	private static T _instance;
	private static string _name = typeof(T).Name;

	public static void SetLoggerName(string name)
	{
		_name = name;
	}

	public static void Debug(string format, params object[] args)
	{
		Write(Logging.Level.Debug, format, args);
	}

	public static void Info(string format, params object[] args)
	{
		Write(Logging.Level.Info, format, args);
	}

	public static void Warn(string format, params object[] args)
	{
		Write(Logging.Level.Warn, format, args);
	}

	public static void Error(string format, params object[] args)
	{
		Write(Logging.Level.Error, format, args);
	}

	public static void Error(UnityEngine.Object context, string format, params object[] args)
	{
		Write(Logging.Level.Error, format, args);
	}

	public static void Critical(string format, params object[] args)
	{
		Write(Logging.Level.Critical, format, args);
	}

	private static void Write(Logging.Level level, string format, object[] args)
	{
		if (_instance == null)
		{
			// The true argument allows a non-public constructor, and running it here lets that
			// constructor call SetLoggerName before _name is read below.
			_instance = (T)Activator.CreateInstance(typeof(T), true);
		}
		Logging.Write(level, _name, format, args);
	}
}
