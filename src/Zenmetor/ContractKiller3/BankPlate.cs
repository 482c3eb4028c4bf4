/*
 * Fills one bank card from a validated store product and its IAPRef, and starts the purchase when
 * Purchase is invoked. A free card shows the localized free text, hides its badges and uses a
 * fixed store item's icon. Other cards show the amount, price and icon, plus optional popular,
 * sale and bonus badges. Purchase tells the two kinds apart by comparing the currency label with
 * the free text. It then opens an offer wall, or routes the IAP through the store-specific
 * confirmation, a subscription request or Env.play.PurchaseIAP.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BankPlate : MonoBehaviour
	{
		private IAPRef		_iapRef;

		public LabelLocalization	HardCurrencyLabel;
		public LabelLocalization	PriceLabel;
		public LabelLocalization    BonusLabel;
		public StoreItemIcon		Icon;
		public GameObject			MostPopular;
		public LabelLocalization	MostPopularText;
		public GameObject			SaleBadge;
		public LabelLocalization	SaleText;

		public void Init(IIAPProduct product, IAPRef iapRef, bool isFreeCard)
		{
			if(isFreeCard)
			{
				// The free card never stores _iapRef; Purchase recognizes it by this label text
				// instead.
				HardCurrencyLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_FREE");
				PriceLabel.nonLocalizedText		   = Localization.Strings.GetStringFormat("LID_FREE");
				MostPopular.SetActive(false);
				SaleBadge.SetActive(false);
				BonusLabel.gameObject.SetActive(false);
				
				var itemRef = Env.play.reference.Get<StoreItemRef>("item_gold_pack_6");
				Icon.Init(itemRef);

			}
			else
			{
			    _iapRef = iapRef;
			    var itemRef = Env.play.reference.Get<StoreItemRef>(_iapRef.Get_store_item_id());

			    HardCurrencyLabel.nonLocalizedText = itemRef.Get_amount().ToString("n0");

			    var priceText = GetPriceOfIAP(iapRef);
			    PriceLabel.nonLocalizedText = priceText;

			    Icon.Init(itemRef);

			    var textLid = iapRef.Get_most_popular_text_lid();
			    var enabled = !string.IsNullOrEmpty(textLid);
			    MostPopular.SetActive(enabled);
			    if (enabled)
			    {
				    MostPopularText.nonLocalizedText = Localization.Strings.GetString(textLid);
			    }

			    var saleRatio = iapRef.Get_sale_ratio();
			    enabled = saleRatio > 0.0f;
			    SaleBadge.SetActive(enabled);
			    if (enabled)
			    {
				    // The ratio is turned into a percentage rounded down, so 0.25 gives 25 and
				    // 0.333 gives 33. A ratio of zero or below hides the badge.
				    var salePercent = Mathf.FloorToInt(saleRatio * 100);
				    SaleText.nonLocalizedText = Localization.Strings.GetStringFormat("LID_SALE_PERCENT", salePercent);
			    }

			    var bonusPercent = iapRef.Get_bonus_percent();
			    enabled = bonusPercent > 0.0f;
			    BonusLabel.gameObject.SetActive(enabled);
			    if (enabled)
			    {
				    // The bonus label is shown whenever the bonus is positive, but its text is set
				    // only when the matching subscription is recommended. Otherwise it keeps the
				    // text it already had.
				    if(GWH_Wrapper.Instance.IsCoorespondingIAPSubRecommended(product.productIdentifier))
				    {
					    var formattedPerc = Mathf.FloorToInt(bonusPercent * 100);
					    BonusLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_MORE_FREE_PERCENT",formattedPerc);
				    }
			    }
			}
		}
    
        /// <summary>
        /// The price falls back in three steps. It first uses the received price keyed by the
        /// lowercased product id, then the store-specific price on that build. Last, it puts a
        /// dollar sign before the reference default price.
        /// </summary>
        public string GetPriceOfIAP(IAPRef iapRef)
        {
	        string str = null;
	        var productDictionary = Env.iaps.ItemsRecieved;
	        if (productDictionary != null)
	        {
		        productDictionary.TryGetValue(iapRef.product_id.ToLower(), out str);
	        }

	        if (str != null)
	        {
		        Debug.Log("DDD: item.price");
		        return str;
	        }

	        if (AJavaTools.Properties.IsBuildTStore())
	        {
		        return Env.GetTStorePrice(iapRef);
	        }

	        Debug.Log("DDD: default.price");
	        return "$" + iapRef.Get_default_price();
        }

        public void Purchase()
        {
	        // Compares against the same localized string that Init wrote, so a free card is
	        // detected only while that label keeps that text.
	        if (HardCurrencyLabel.nonLocalizedText == Localization.Strings.GetStringFormat("LID_FREE"))
	        {
				if (AJavaTools.Properties.IsBuildGoogle())
				{
					Plugins.AAds.SponsorPay.LaunchOfferWall();
				}
				else
				{
					AAds.Tapjoy.Launch(true);
				}
	        }
	        else
	        {
		        if (AJavaTools.Properties.IsBuildTStore())
		        {
			        Env.ShowTStoreConfirmation(_iapRef);
		        }
		        else
		        {
					// A login error of empty response is treated as no connection: a network error
					// dialog is shown and nothing is bought.
					if(zenmetor.Telbeto.Telbeto.Instance.loginError == zenmetor.Telbeto.ErrorType.EMPTY_EDGELB_RESPONSE)
					{
						ADebug.Log("DDD: Not reachable");
						StandardDialog.CreateOK(Localization.Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"),   // Caption
						                        Localization.Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"), // Message
						                        null); // Callback
						return;
					}

                    // Ids containing "sub" are subscriptions; they are expanded to the full
                    // product id before the purchase request.
                    if (_iapRef.product_id.Contains("sub"))
                    {
                        string fullProductId = GWH_Wrapper.Instance.GetFullProductId(_iapRef.product_id);
                        ADebug.Log("SMJ: Sub full productId " + fullProductId);
                        AIAP_Wrapper.Instance.RequestPurchase(fullProductId);
                    }
                    else
                    {
			            Env.play.PurchaseIAP(_iapRef, false);
			        }
		        }
	        }
        }
	}
}
