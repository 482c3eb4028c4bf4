// Stand-in for the Facebook SDK bridge: the app id the host sets (none by default).

namespace Zenmetor
{
	public static class Facebook
	{
		public static string appId = string.Empty;

		public static string GetAppID()
		{
			return appId;
		}
	}
}
