/// <summary>
/// Nests a logger singleton whose constructor names its logger cfg.
/// </summary>
public static class cfg
{
	public class Log : LoggerSingleton<Log>
	{
		public Log()
		{
			SetLoggerName("cfg");
		}
	}
}
