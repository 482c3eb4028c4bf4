// Stand-in for the Zenmetor.Plugins.AInAppPurchase Android billing plug-in: lists every product the game queries, as the
// store lists the products registered for the game; answers unpaid: a purchase succeeds only for a sku a test has approved.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AInAppPurchase
{
	public enum ItemType
	{
		STANDARD_IN_APP_PURCHASE,
		STANDARD_SUBSCRIPTION
	}

	public enum StoreCapability
	{
		CanLaunchLinkToOtherGames,
		CanLaunchRateTheGame,
		RATE,
		ShowMoreGames
	}

	public class ReceiptReceivedEventArgs : EventArgs
	{
		public string sku;
		public ItemType itemType;
		public string payload;
		public bool succeeded;
	}

	public class StoreItemsReceivedEventArgs : EventArgs
	{
		public List<string> skus;
	}

	public static class AInAppPurchase
	{
		public static readonly HashSet<string> approvedSkus = new HashSet<string>();

		public static event EventHandler<ReceiptReceivedEventArgs> ReceiptReceived;
		public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

		public static void Init()
		{
		}

		public static void QueryOwnedItems()
		{
		}

		public static void QueryStoreItems(List<string> skus)
		{
			if (StoreItemsReceived != null)
			{
				StoreItemsReceived(null, new StoreItemsReceivedEventArgs { skus = new List<string>(skus) });
			}
		}

		public static void RequestPurchase(string sku, ItemType itemType, string payload)
		{
			bool succeeded = approvedSkus.Contains(sku);
			if (ReceiptReceived != null)
			{
				ReceiptReceived(null, new ReceiptReceivedEventArgs { sku = sku, itemType = itemType, payload = payload, succeeded = succeeded });
			}
		}
	}

	public static class Marketplace
	{
		public static bool IsSupported(StoreCapability capability)
		{
			return false;
		}

		public static void LaunchGetMoreGames()
		{
		}

		public static void LaunchRateTheGame()
		{
		}
	}
}
