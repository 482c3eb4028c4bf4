/*
 * Formats a log record as the level name, the logger name, a time-stamp slot and the message with
 * its arguments substituted, joined by colons.
 */
using System;
using static Logging;

public class LogTimeStamper : IFormatter
{
	public LogTimeStamper()
	{
	}

	public String Format(ref LogRecord record)
	{
		string timeStamp = string.Empty;
		
		return GetLevelName(record.Level) + ":" + record.Name + ": " + timeStamp + " : " + SimpleFormatter.FormatMessage(record.Format, record.Args);
	}

	private static String FormatTime(DateTime dateTime)
	{
		return dateTime.ToString("yyyy-MM-dd HH:mm:ss");
	}
}
