// Stand-in for the geolocation web service: answers the region of this machine and writes the request to the log.
using System.Globalization;

public static class GeolocationService
{
	public static string GetCountryCode(string url)
	{
		string code = RegionInfo.CurrentRegion.TwoLetterISORegionName;
		UnityEngine.Debug.Log("GeolocationService " + url + " -> " + code);
		return code;
	}
}
