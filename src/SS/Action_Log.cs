/*
 * Writes the configured Text as an info message through a logger named "SS.Action_Log".
 */
namespace SS
{
	public class Action_Log : Action
	{
        public string Text;

        public override void Perform()
        {
            Logger.Info(Text);
        }

		public class Logger: LoggerSingleton<Logger>
		{
			public Logger()
			{
				Logger.SetLoggerName("SS.Action_Log");
			}
		}
    }
}
