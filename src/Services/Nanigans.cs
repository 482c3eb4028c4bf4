
/*
 * Sends tutorial-completion and purchase events to Zenmetor.Nanigans, which StartUp first
 * initializes with the Facebook app ID.
 */
namespace Services
{
	public class Nanigans : Service
	{
		public void TutorialComplete()
		{
			Zenmetor.Nanigans.TrackTutorialComplete();
		}

		public void Purchase(string productId, float itemPrice)
		{
			// Converts the price to hundredths, so 0.99 becomes 99.
			uint price = (uint)UnityEngine.Mathf.RoundToInt(itemPrice * 100);
			Zenmetor.Nanigans.TrackPurchase(productId, price);
		}
		
		public override void StartUp()
		{
			base.StartUp();
			Zenmetor.Nanigans.Init(Zenmetor.Facebook.GetAppID());
		}
	}
}
