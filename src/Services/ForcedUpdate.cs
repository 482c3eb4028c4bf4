/*
 * Reads forced-update values from DynamicContent and turns a null update URL into an empty string.
 */
using Zenmetor.DynamicContentPipeline;

namespace Services
{
	public static class ForcedUpdate
	{
		public static bool IsConfirmedOnline()
		{
			return DynamicContent.forcedUpdateConfirmedOnline;
		}

		public static string GetUpdateURL()
		{
			return DynamicContent.forcedUpdateURL ?? string.Empty;
		}
	}
}
