// Stand-in for the ANotificationManager Android local-notification plug-in: keeps the schedule in memory, nothing is shown.
using System;
using System.Collections.Generic;

public static class ANotificationManager
{
	public class Notification
	{
		public DateTime time;
		public string message;
		public string uri;
	}

	private static bool _enabled = true;

	public static readonly List<Notification> scheduled = new List<Notification>();

	public static void Init()
	{
	}

	public static bool IsEnabled()
	{
		return _enabled;
	}

	public static void SetEnabled(bool enabled)
	{
		_enabled = enabled;
	}

	public static void ScheduleNotificationSecFromNow(int seconds, string message, string uri)
	{
		Schedule(DateTime.UtcNow.AddSeconds(seconds), message, uri);
	}

	public static void ScheduleNotificationMillisFromEpoch(long millis, string message, string uri)
	{
		Schedule(DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime, message, uri);
	}

	public static void ClearActiveNotifications()
	{
	}

	public static void ClearScheduledNotifications()
	{
		scheduled.Clear();
	}

	private static void Schedule(DateTime time, string message, string uri)
	{
		if (_enabled)
		{
			scheduled.Add(new Notification { time = time, message = message, uri = uri });
		}
	}
}
