// Stand-in for the Nanigans attribution SDK: tracking calls that would leave the device are written to the log.

namespace Zenmetor
{
	public static class Nanigans
	{
		public static void Init(string facebookAppId)
		{
		}

		public static void TrackPurchase(string productId, uint priceInCents)
		{
			UnityEngine.Debug.Log("Nanigans purchase: " + productId + " " + priceInCents + " cents");
		}

		public static void TrackTutorialComplete()
		{
			UnityEngine.Debug.Log("Nanigans tutorial complete");
		}
	}
}
