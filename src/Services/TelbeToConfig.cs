/*
 * Builds the edge distributor address from the configured endpoint name, lowercased.
 */
namespace Services
{
	public static class TelbeToConfig
	{
		public static string GetEdgeDistributorUrl()
		{
			return "telbeto://edge/" + Env.ids.telbeToEndPoint.ToString().ToLower();
		}
	}
}
