/*
 * Video ad service over AAds_Wrapper. Both show methods check availability first and do nothing
 * when no video is ready; offerEnabled is a plain public flag.
 */
namespace Services
{
	public class VideoAds : Service
	{
		public bool offerEnabled;

		public void Open()
		{
			if (IsVideosAvailable())
			{
				AAds_Wrapper.Instance.ShowCVAVideoAd(null, null);
			}
		}

		public bool IsVideosAvailable()
		{
			return AAds_Wrapper.Instance.IsCVAVideoAvailable();
		}

		public bool IsAdColonyVideoAvailableByZone(string zoneId)
		{
			return AAds_Wrapper.Instance.IsVideoAdPreloaded(zoneId);
		}

		public void ShowAdColonyVideoAvailableByZone(string zoneId, bool withReward)
		{
			if (IsAdColonyVideoAvailableByZone(zoneId))
			{
				AAds_Wrapper.Instance.ShowCVAVideoAd(null, zoneId);
			}
		}
	}
}
