// Stand-in for Zenmetor.UnityBuildSystem build metadata: version and tag of this local build, settable by the host.

namespace Zenmetor.UnityBuildSystem
{
	public static class BuildInfo
	{
		public static string bundleShortVersionString = "1.0.0";
		public static string buildTag = "local";
	}
}
