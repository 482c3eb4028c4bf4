// Stand-in for the ANotificationManager Android local-notification plug-in: the notifications the game schedules are
// kept and written to the log with their text and time (nothing is shown); clearing drops them.
using System;
using System.Collections.Generic;

public static class ANotificationManager
{
	private static bool _enabled = true;
	public static readonly List<string> scheduled = new List<string>();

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
		Schedule(DateTime.UtcNow.AddSeconds(seconds), message);
	}

	public static void ScheduleNotificationMillisFromEpoch(long millis, string message, string uri)
	{
		Schedule(DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime, message);
	}

	private static void Schedule(DateTime time, string message)
	{
		scheduled.Add(message);
		UnityEngine.Debug.Log(string.Format("ANotificationManager: scheduled #{0} at {1:u}: {2}", scheduled.Count, time, message));
	}

	public static void ClearActiveNotifications()
	{
	}

	public static void ClearScheduledNotifications()
	{
		if (scheduled.Count > 0)
		{
			UnityEngine.Debug.Log("ANotificationManager: cleared " + scheduled.Count + " scheduled");
		}
		scheduled.Clear();
	}
}
