/*
 * Gives this namespace its own logger singleton under a fixed name.
 */
namespace Zenmetor.ContractKiller3.StateMachine
{
    public class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("AppLogger.AI_StateMachine");
        }

    }
}
