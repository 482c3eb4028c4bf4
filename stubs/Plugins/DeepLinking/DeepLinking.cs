// Stand-in for the deep-link plug-in: holds the URL the host hands in (none by default).

namespace Zenmetor
{
	public static class DeepLinking
	{
		private static string _url;

		public static string GetURL()
		{
			return _url;
		}

		public static void Clear()
		{
			_url = null;
		}
	}
}
