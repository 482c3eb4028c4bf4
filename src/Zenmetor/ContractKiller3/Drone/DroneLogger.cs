/*
 * Logger singleton registered under the name AppLogger.DroneLogger.
 */
namespace Zenmetor.ContractKiller3.Drone
{
    public class DroneLogger : LoggerSingleton<DroneLogger>
    {
        public DroneLogger()
        {
            SetLoggerName("AppLogger.DroneLogger");
        }
    }
}
