// Stand-in for the AAds Android ads plug-in (video ads, offer walls, Tapjoy, SponsorPay): shows nothing, nothing is available.

public class AAds_Wrapper
{
	private static AAds_Wrapper _instance = new AAds_Wrapper();

	public static bool buttonCVAPressed;

	public int _doubleRewardCVAAmount;

	public static AAds_Wrapper Instance
	{
		get { return _instance; }
	}

	public void AAdsInitWithUserId()
	{
	}

	public bool IsVideoAdPreloaded(string zoneId)
	{
		return false;
	}

	public bool IsCVAVideoAvailable()
	{
		return false;
	}

	public void ShowCVAVideoAd(string offerId, string zoneId)
	{
		buttonCVAPressed = false;
	}

	public void ShowOrHideGifting(bool show)
	{
	}

	public void LaunchFreeCredits()
	{
	}
}

public static class AAds
{
	public static class Tapjoy
	{
		public static void Launch(bool showOfferWall)
		{
		}
	}
}

namespace Zenmetor.Plugins.AAds
{
	public static class SponsorPay
	{
		public static void LaunchOfferWall()
		{
		}
	}
}
