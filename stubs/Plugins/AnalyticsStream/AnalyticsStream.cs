// Stand-in for the AWS analytics stream the maker's analytics client posts to: records are written to the log.

public static class AnalyticsStream
{
	public static void Put(string streamName, string record)
	{
		UnityEngine.Debug.Log("AnalyticsStream " + streamName + ": " + record);
	}
}
