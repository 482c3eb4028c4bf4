/// <summary>
/// Logger singleton whose constructor sets its name to GlobalLogger.
/// </summary>
public class GlobalLogger : LoggerSingleton<GlobalLogger>
{
    public GlobalLogger()
    {
        SetLoggerName("GlobalLogger");
    }
}
