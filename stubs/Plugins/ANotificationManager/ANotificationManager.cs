// Stand-in for the ANotificationManager Android local-notification plug-in: nothing is scheduled or shown.

public static class ANotificationManager
{
	private static bool _enabled = true;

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
	}

	public static void ScheduleNotificationMillisFromEpoch(long millis, string message, string uri)
	{
	}

	public static void ClearActiveNotifications()
	{
	}

	public static void ClearScheduledNotifications()
	{
	}
}
