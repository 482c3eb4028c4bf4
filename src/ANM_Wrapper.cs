/// <summary>
/// Forwards notification scheduling and clearing to ANotificationManager through a singleton that
/// stays null until Init runs. Enable reads and writes the manager's state directly rather than
/// caching it.
/// </summary>
public class ANM_Wrapper {
    private static ANM_Wrapper _instance;

    public ANM_Wrapper() { }

    public static ANM_Wrapper Instance {
        get { return _instance; }
    }

    public bool Enable {
        get { return ANotificationManager.IsEnabled(); }
        set { ANotificationManager.SetEnabled(value); }
    }

    #region Helpers
    public static void Init(bool enable = true) {
        if (_instance == null) {
            _instance = new ANM_Wrapper();
            // The manager is initialized before Enable is applied. Later Init calls are ignored,
            // so their enable argument has no effect.
            ANotificationManager.Init();
            _instance.Enable = enable;
        }
    }

    public void SendNotificationSecsFromNow(int seconds, string msg, string uri) {
        ANotificationManager.ScheduleNotificationSecFromNow(seconds, msg, uri);
    }

    public void SendNotificationMillisFromEpoch(long time, string msg, string uri) {
        ANotificationManager.ScheduleNotificationMillisFromEpoch(time, msg, uri);
    }

    public void ClearActive() {
        ANotificationManager.ClearActiveNotifications();
    }

    public void ClearScheduled() {
        ANotificationManager.ClearScheduledNotifications();
    }
    #endregion
}
