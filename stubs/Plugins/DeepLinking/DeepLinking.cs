// Stand-in for the deep-link plug-in: hands on the URL that the app was opened with (the host gives it, as the
// phone's launcher does) until the game clears it.

namespace Zenmetor
{
	public static class DeepLinking
	{
		private static string _url;

		public static void OpenWith(string url)
		{
			_url = url;
		}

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
