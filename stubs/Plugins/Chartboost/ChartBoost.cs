// Stand-in for the Chartboost SDK bridge: no "more apps" page is cached or shown.

namespace Zenmetor.ChartBoost
{
	public static class ChartBoost
	{
		public static bool HasCachedMoreApps()
		{
			return false;
		}

		public static void ShowMoreApps()
		{
		}
	}
}
