/*
 * Shows the hard-currency purchase dialog. Create builds it from a prefab, Init prepares the page
 * dots, and OnTryValidateIAPs does one of two things. If validated store products already exist,
 * it fills the grid at once. Otherwise it shows a loading view and waits on the store callbacks,
 * switching to a retry view on failure. Fill rebuilds one BankPlate per eligible product, and runs
 * again after a purchase message or when Update sees the shared refresh flag. Currency labels
 * follow countable-amount messages, and the offer buttons follow connectivity changes, until
 * OnDestroy drops the subscriptions.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BankDialog : ModalDialogContent, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageIAPPurchaised.ISubscriber
	{
		private const string	RESOURCE_PATH = "GUI/Common/Prefabs/BankDialog";

		public LabelLocalization	SoftCurrencyLabel;
		public LabelLocalization	HardCurrencyLabel;
		public UIWidget			Background;
		public UIGrid				Grid;
		public UIScrollView		ScrollView;
		public ProgressDotsControl	DotsControl;
		public int					DotsAmount;
		public UIButton            WatchVideoButton;
        public UIButton            GetMoreButton;
        public GameObject 		  LoadPart;
        public GameObject          RetryPart;  

		/// <summary>
		/// UpdateButtonsActivity only touches buttons whose flag is set. Start sets video off and
		/// offers on, so the video button stays hidden and is never enabled or disabled there.
		/// </summary>
		private bool               _watchVideoEnabled = true;
        private bool               _getMoreEnabled = true;
        
		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		/// <summary>
		/// Init must run before OnTryValidateIAPs. Init creates and hides the dots, and Fill turns
		/// them on; in the reverse order, Init would hide dots that Fill had just shown.
		/// </summary>
		public static BankDialog Create()
		{
			Env.gameAnalytics.IAPS__ADD_CURRENCY_BTN_CLICKED(new Analytics.IAPContext());
			BankDialog content = ModalDialog.CreateFrom(RESOURCE_PATH) as BankDialog;
			content.Init();
            content.OnTryValidateIAPs();
			return content;
		}


		public override void Init()
		{
			base.Init();
			Env.gameAnalytics.NAV__NAVIGATION("bank");
			DotsControl.Create(DotsAmount);
			DotsControl.gameObject.SetActive(false);
		}

		public void OnTryValidateIAPs()
		{
			// Validated products count only when the list exists and is non-empty. Otherwise the
			// store setup is started and the loading view is shown.
			if(Env.iaps.IAP.GetValidatedProducts() != null && Env.iaps.IAP.GetValidatedProductsCount() > 0)
			{
				Fill();
			}
			else
			{
				LoadPart.SetActive(true);
				RetryPart.SetActive(false);
				
				// The callbacks may run after the dialog has been closed. Unity's overloaded
				// equality makes a destroyed object compare equal to null, so a destroyed dialog
				// is neither filled nor touched.
				Env.iaps.BeginIAPs(() =>
				{
				    if(this != null)
					    Fill();
				},
				() =>
				{
                    if(this != null)
                    {
					    LoadPart.SetActive(false);
					    RetryPart.SetActive(true);
                    }
				});
			}
		}

		#region MessageCountableAmountChanged.ISubscriber

		public void OnCountableAmountChanged(string id, int amount)
		{
			if (id == CountableItem.id(CountableItem.Type.sc))
			{
				UpdateSC();
			}
			else if (id == CountableItem.id(CountableItem.Type.hc))
			{
				UpdateHC();
			}
		}

		#endregion

		#region MessageIAPPurchaised.ISubscriber

		/// <summary>
		/// A purchase can raise IAPsPurchased above zero, so the grid is rebuilt to drop products
		/// flagged as hidden for donators.
		/// </summary>
		public void OnIAPPurchaised()
		{
			Fill();
		}

		#endregion

		public void OnClosePressed()
		{
			Env.gameAnalytics.NAV__NAVIGATION(Analytics.Calculator.GetOriginNavigation());
			Env.playhaven.BankClose();
			Destroy();
		}

		public void OnWhatchVideoTapped()
		{
			Env.play.CheckConnectionAndInvoke(Env.videoAds.Open);
		}

		public void OnGetMoreTapped()
		{
			Env.isOfferWallClosed = true;
			AAds_Wrapper.Instance.LaunchFreeCredits();
		}
		
		public void OnScrollValueChange()
		{
			DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
		}

		private void OnConnectionStatusChanged(Zenmetor.Platform.Networking.InternetConnectionStatus n)
		{
			UpdateButtonsActivity();
		}

		private void Start()
		{
			UpdateSC();
			UpdateHC();
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
			
			_watchVideoEnabled = false;
			_getMoreEnabled    = true;
			WatchVideoButton.gameObject.SetActive(_watchVideoEnabled);
			GetMoreButton.gameObject.SetActive(_getMoreEnabled);

			// This is a static event, so the handler is removed in OnDestroy; otherwise the event
			// would keep a reference to the destroyed dialog.
			Zenmetor.Platform.Networking.onConnectionStatusChanged += OnConnectionStatusChanged;

			Env.playhaven.BankLaunch();
		}

		/// <summary>
		/// Polled every frame. A set Env.isBankOpen closes this dialog and Env.refreshBank forces
		/// one rebuild; each flag is cleared after handling, so it acts once.
		/// </summary>
		private void Update()
		{
			if (Env.isBankOpen)
			{
				this.OnClosePressed();
				Env.isBankOpen = false;
			}

			if(Env.refreshBank)
			{
				Fill();
				Env.refreshBank = false;
			}
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
			Zenmetor.Platform.Networking.onConnectionStatusChanged -= OnConnectionStatusChanged;
		}

		private void Fill()
		{
			// The dots were hidden in Init and appear only once there is content to page through.
			DotsControl.gameObject.SetActive(true);

			LoadPart.SetActive(false);
			RetryPart.SetActive(false);

			var refs = Env.play.reference.GetAll<IAPRef>().ToList();
			refs.Sort(Env.play.CompareIAPsByItemOrder);

			var sdkProducts = Env.iaps.IAP.GetValidatedProducts();
			Assertion.Check(sdkProducts != null);

			bool alreadyDonator = Env.play.rules.gameState.PlayerData.IAPsPurchased > 0;
			
			// Existing plates are destroyed first, so repeated calls replace the grid instead of
			// adding duplicates.
			Grid.transform.DestroyChilds();
			
			// Skips, in this order: products with no validated store entry; donator-hidden
			// products when the player has at least one purchase; hidden store items unless the
			// product id contains "sub" and the wrapper recommends it; and items that are not hard
			// currency. Survivors keep the order set by CompareIAPsByItemOrder.
			foreach (var iapRef in refs)
			{
				var productId = iapRef.Get_product_id();
				
				var sdkProduct = sdkProducts.FirstOrDefault(p => productId == p.productIdentifier);
				if (sdkProduct == null)
				{
					continue;
				}

				if (alreadyDonator && iapRef.Get_hidden_if_donator())
				{
					continue;
				}

				var itemRef = Env.play.reference.Get<StoreItemRef>(iapRef.Get_store_item_id());
				if (itemRef.Get_hidden())
				{
					if(productId.Contains("sub"))
					{
						if (!GWH_Wrapper.Instance.IsRecommended(productId))
						{
							continue;
						}
					}
					else
					{
						continue;
					}
				}

				if (itemRef.Get_item_id() != CountableItem.id(CountableItem.Type.hc))
				{
					continue;
				}

				var go = Utils.LoadAndInstantiate("GUI/Common/Prefabs/BankPlate");
				Utils.PlaceUnderAndApplyLayer(go, Grid.transform);
				BankPlate plate = go.GetComponent<BankPlate>();
				
				// Only this exact product id gets the free-card layout in BankPlate.
				if(productId.Equals("com.zenmetor.contractkiller3.gold_pack_1_free"))
				{
					plate.Init(sdkProduct, iapRef, true);					
				}
				else
				{
					plate.Init(sdkProduct, iapRef, false);
				}

				// Each plate forwards drags to the dialog's scroll view, so the grid scrolls when
				// a drag starts on a plate.
				plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
			}

			// Reposition lays out the new children, then the scroll view is returned to its
			// starting position.
			Grid.Reposition();
			ScrollView.ResetPosition();
		}

		private void UpdateButtonsActivity()
		{
			// Buttons are enabled only while online, and the video button also needs a video to be
			// available.
			bool canShow = Env.Online;
			
			if (_watchVideoEnabled)
				WatchVideoButton.SetEnabled(canShow && Env.videoAds.IsVideosAvailable());
			
			if (_getMoreEnabled)
				GetMoreButton.SetEnabled(canShow);
		}

		private void UpdateSC()
		{
			if(Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				// Labels update only once game services have started. The "n0" format adds group
				// separators and no decimals, so 12345 shows as 12,345 under an English culture.
				SoftCurrencyLabel.SetCountAndAnimate(Env.play.rules.SoftCurrency, (f) => f.ToString("n0"));
			}
		}

		private void UpdateHC()
		{
			if(Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				HardCurrencyLabel.SetCountAndAnimate(Env.play.rules.HardCurrency, (f) => f.ToString("n0"));
			}
		}
	}
}
