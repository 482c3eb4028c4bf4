/*
 * Manages the store connection and purchases through the AInAppPurchase plugin. BeginIAPs moves
 * iapsState from CLOSED to OPENING. Update then moves it to OPENED once validated products exist,
 * or back to CLOSED after the IAPPurchase timeout, and calls the matching stored callback. A
 * purchase records one pending sku. Each successful receipt is stored in Env.androidreceipt and
 * queued for server validation, and its response registers the IAP with Env.play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.IAP;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class IAPs : Service
	{
		public enum IAPsState
		{
			CLOSED,
			OPENING,
			OPENED
		}

		class Product : IIAPProduct
		{
			public string productIdentifier { get; set; }
		}

		public class IAPStore
		{
			/// <summary>
			/// Null until store items arrive and again after Restart; GetValidatedProductsCount
			/// counts null as zero.
			/// </summary>
			private List<IIAPProduct> validatedProducts;

			public List<IIAPProduct> GetValidatedProducts()
			{
				return validatedProducts;
			}

			public int GetValidatedProductsCount()
			{
				return validatedProducts == null ? 0 : validatedProducts.Count;
			}

			public void SetValidatedProducts(IEnumerable<IIAPProduct> products)
			{
				validatedProducts = products == null ? null : products.ToList();
			}
		}

		public IAPsState iapsState = IAPsState.CLOSED;
		public readonly IAPStore IAP = new IAPStore();
		public Dictionary<string, string> ItemsRecieved = new Dictionary<string, string>();

		private Action onOpened;
		private Action onOpenFailed;
		private float openingTime;
		private string pendingSku;
		private Action onPurchased;
		private Action onPurchaseCanceled;

		public override void StartUp()
		{
			base.StartUp();
			AIAP_Wrapper.Init();
			AInAppPurchase.ReceiptReceived += OnReceiptReceived;
			AInAppPurchase.StoreItemsReceived += OnStoreItemsReceived;
		}

		public override void ShutDown()
		{
			AInAppPurchase.ReceiptReceived -= OnReceiptReceived;
			AInAppPurchase.StoreItemsReceived -= OnStoreItemsReceived;
			EndIAPs();
			base.ShutDown();
		}

		public override void Update()
		{
			if (iapsState != IAPsState.OPENING)
			{
				return;
			}
			if (IAP.GetValidatedProductsCount() > 0)
			{
				iapsState = IAPsState.OPENED;
				// Callbacks are cleared before the call, so a callback that calls BeginIAPs again
				// keeps the callbacks it just set.
				Action opened = onOpened;
				onOpened = onOpenFailed = null;
				LangUtils.InvokeEvent(opened);
				return;
			}
			// Unscaled time keeps the timeout running while the game's time scale is zero.
			openingTime += Time.unscaledDeltaTime;
			if (openingTime > Env.netflow.GetOperationTimeout(OperationCode.IAPPurchase))
			{
				iapsState = IAPsState.CLOSED;
				Action failed = onOpenFailed;
				onOpened = onOpenFailed = null;
				LangUtils.InvokeEvent(failed);
			}
		}

		public void BeginIAPs(Action onOpened, Action onFailed)
		{
			this.onOpened = onOpened;
			onOpenFailed = onFailed;
			// A second call while opening only replaces the callbacks, so only the latest caller
			// is answered.
			if (iapsState == IAPsState.OPENING)
			{
				return;
			}
			openingTime = 0f;
			iapsState = IAPsState.OPENING;
			// With products already cached, no query is sent and the next Update moves straight to
			// OPENED.
			if (IAP.GetValidatedProductsCount() == 0)
			{
				AIAP_Wrapper.Instance.QueryStoreItems();
			}
		}

		public void EndIAPs()
		{
			iapsState = IAPsState.CLOSED;
			onOpened = onOpenFailed = null;
			pendingSku = null;
			onPurchased = onPurchaseCanceled = null;
		}

		public void Restart()
		{
			EndIAPs();
			IAP.SetValidatedProducts(null);
			ItemsRecieved.Clear();
		}

		public void BuyIAP(IAPRef iap, Action onSuccess, Action onCanceled, Action<int, string> onFailed)
		{
			// Only one purchase is tracked at a time; a new call replaces the pending sku and its
			// callbacks.
			pendingSku = iap.Get_product_id();
			onPurchased = onSuccess;
			onPurchaseCanceled = onCanceled;
			AIAP_Wrapper.Instance.RequestPurchase(pendingSku);
		}

		public void PurchaseTStore()
		{
			if (Env.iapRef != null)
			{
				AIAP_Wrapper.Instance.RequestPurchase(Env.iapRef.Get_product_id());
			}
		}

		public void RestoreLostTransactionsIfAny(Action onDone)
		{
			foreach (ReceiptReceivedEventArgs receipt in Env.androidreceipt.Values.ToList())
			{
				// Skips receipts whose sku already has a validation command waiting in the CGS
				// queue, so a receipt is not queued twice.
				if (!Env.cgs.GetQueue().OfType<Cmd_validateIAP>().Any(c => c.associatedProductId == receipt.sku))
				{
					QueueValidation(receipt);
				}
			}
			AIAP_Wrapper.Instance.QueryOwnedItems();
			// onDone runs right after the owned-items query is issued, without waiting for its
			// result.
			LangUtils.InvokeEvent(onDone);
		}

		public void FinalizeServerValidationForProduct(string productId, string transactionId)
		{
			ConfirmAndroidReceipt(productId);
		}

		public void ConfirmAndroidReceipt(string productId)
		{
			if (productId != null)
			{
				// Removing the stored receipt stops RestoreLostTransactionsIfAny from sending it
				// again.
				Env.androidreceipt.Remove(productId);
			}
		}

		private void OnStoreItemsReceived(object sender, StoreItemsReceivedEventArgs e)
		{
			// A non-empty product list is what lets an OPENING Update switch to OPENED.
			IAP.SetValidatedProducts(e.skus.Select(sku => (IIAPProduct)new Product { productIdentifier = sku }));
		}

		private void OnReceiptReceived(object sender, ReceiptReceivedEventArgs e)
		{
			bool pending = e.sku == pendingSku;
			// A failed receipt matters only if it is the pending purchase, which then gets the
			// cancel callback.
			if (!e.succeeded)
			{
				if (pending)
				{
					Action canceled = onPurchaseCanceled;
					pendingSku = null;
					LangUtils.InvokeEvent(canceled);
				}
				return;
			}
			// The receipt is stored by sku before validation, so a later restore can resend it
			// until ConfirmAndroidReceipt removes it. A newer receipt for the same sku replaces
			// the old one.
			Env.androidreceipt[e.sku] = e;
			QueueValidation(e);
			if (pending)
			{
				Action purchased = onPurchased;
				pendingSku = null;
				LangUtils.InvokeEvent(purchased);
			}
		}

		private void QueueValidation(ReceiptReceivedEventArgs receipt)
		{
			var args = new Cmd_validateIAP.Request.Parameters { ticket = receipt.payload, productId = receipt.sku };
			Env.cgs.SendCmd_validateIAP(receipt.sku, receipt.payload, args, response => OnValidated(receipt.sku));
		}

		private void OnValidated(string sku)
		{
			IAPRef iap = Env.play.reference.GetAll<IAPRef>().Find(i => i.Get_product_id() == sku);
			Env.play.AddPurchaisedIAP(iap);
			Env.play.EndValidationIAP(iap, new Analytics.IAPContext { iap = iap, origin = Analytics.IAPContext.Origin.STORE });
		}
	}
}
