/*
 * Logger singleton registered as AppLogger.AI_Humanoid and used by HumanoidModel's mode-switch
 * logging.
 */
namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    public class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("AppLogger.AI_Humanoid");
        }
    }
}
