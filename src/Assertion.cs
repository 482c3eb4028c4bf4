/*
 * Checks conditions and, on failure, logs the formatted message as critical and then throws an
 * Exception carrying it.
 */
using System;

public static class Assertion
{
	public static void Check(bool condition)
	{
		if (!condition)
		{
			Fail();
		}
	}

	public static void Check(bool condition, string format, params object[] args)
	{
		if (!condition)
		{
			Fail(format, args);
		}
	}

	/// <summary>
	/// The context object is ignored; this overload behaves like the one without it.
	/// </summary>
	public static void Check(bool condition, UnityEngine.Object context, string format, params object[] args)
	{
		Check(condition, format, args);
	}

	public static void Fail()
	{
		Fail("Assertion failed");
	}

	public static void Fail(string format, params object[] args)
	{
		string message = Logging.SimpleFormatter.FormatMessage(format, args);
		LoggerSingleton<GlobalLogger>.Critical("ASSERTION FAILED: {0}", message);
		throw new Exception(message);
	}
}
