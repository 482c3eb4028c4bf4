/// <summary>
/// Singleton logger that registers itself under the name AppLogger.
/// </summary>
public class AppLogger : LoggerSingleton<AppLogger>
{
    public AppLogger()
    {
        SetLoggerName("AppLogger");
    }
}
