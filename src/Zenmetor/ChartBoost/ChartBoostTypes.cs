/*
 * Error codes reported by the ChartBoost ad integration, and a cache request contract that only
 * exposes a debug description.
 */
namespace Zenmetor.ChartBoost
{
	public enum Error
	{
		Internal = 0,
		InternetUnavailable = 1,
		TooManyConnections = 2,
		WrongOrientation = 3,
		FirstSessionInterstitialsDisabled = 4,
		NetworkFailure = 5,
		NoAdFound = 6,
		SessionNotStarted = 7,
		AgeGateFailure = 8,
		UserCancellation = 9,
	}
}

namespace Zenmetor.ChartBoost.Utils
{
	public interface ICacheRequest
	{
		string DebugDescription();
	}
}
