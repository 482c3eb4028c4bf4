/*
 * Logger singleton that tags sentry gun output under its own name.
 */
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3.SentryGun {
	public class SentryGunLogger : LoggerSingleton<SentryGunLogger> {
		public SentryGunLogger() {
			SetLoggerName("AppLogger.SentryGunLogger");
		}
	}
}
