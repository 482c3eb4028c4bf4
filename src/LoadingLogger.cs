/// <summary>
/// Logger whose messages carry the name LoadingLogger once its instance exists.
/// </summary>
public class LoadingLogger : LoggerSingleton<LoadingLogger>
{
    public LoadingLogger()
    {
        SetLoggerName("LoadingLogger");
    }
}
