/*
 * Start stores the country code that GeolocationService returns for this URL in a static field
 * shared by every instance.
 */
namespace Zenmetor.Geolocation
{
	public class Locator
	{
		public static string countryCode;

		private readonly string _url;

		public Locator(string geolocationURL)
		{
			_url = geolocationURL;
		}

		public void Start()
		{
			countryCode = GeolocationService.GetCountryCode(_url);
		}
	}
}
