/*
 * Turns log calls into one text line and sends it to the Unity console. Write packs level, name,
 * format and args into a LogRecord, renders it with the replaceable DefaultFormatter, and picks
 * the console method by level.
 */
using System;

public static class Logging
{
	public enum Level
	{
		Debug,
		Info,
		Warn,
		Error,
		Critical,
	}

	public interface IFormatter
	{
		string Format(ref LogRecord record);
	}

	public struct LogRecord
	{
		public Level Level;
		public string Name;
		public string Format;
		public object[] Args;
	}

	public class SimpleFormatter : IFormatter
	{
		public string Format(ref LogRecord record)
		{
			return GetLevelName(record.Level) + ":" + record.Name + ": " + FormatMessage(record.Format, record.Args);
		}

		public static string FormatMessage(string format, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return format;
			}
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				// When format and args don't match, such as "{1}" with the single arg "a",
				// string.Format throws and the line becomes "{1} [a]" instead.
				return format + " [" + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a))) + "]";
			}
		}
	}

	public static IFormatter DefaultFormatter = new SimpleFormatter();

	public static string GetLevelName(Level level)
	{
		return level.ToString().ToUpperInvariant();
	}

	public static void Write(Level level, string name, string format, object[] args)
	{
		LogRecord record = new LogRecord { Level = level, Name = name, Format = format, Args = args };
		string line = DefaultFormatter.Format(ref record);
		// Relies on enum order, so Error and Critical both go to LogError.
		if (level >= Level.Error)
		{
			UnityEngine.Debug.LogError(line);
		}
		else if (level == Level.Warn)
		{
			UnityEngine.Debug.LogWarning(line);
		}
		else
		{
			UnityEngine.Debug.Log(line);
		}
	}
}
