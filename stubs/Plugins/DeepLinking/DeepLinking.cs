// Stand-in for the deep-link plug-in: the game is never opened through a link, so there is no URL.

namespace Zenmetor
{
	public static class DeepLinking
	{
		public static string GetURL()
		{
			return null;
		}

		public static void Clear()
		{
		}
	}
}
