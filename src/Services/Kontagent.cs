/*
 * Turns game actions (purchases, currency gains and spends, missions, loot-box drops, ads, pushes,
 * asset-bundle loads and screen changes) into analytics events sent through the static LogEvent of
 * Zenmetor.Plugins.AStats.Kontagent. Each public method fills a context, chooses the st1/st2/st3
 * labels, a value and a level, and builds the payload with MergeWithDefault, where default data
 * comes first and earlier dictionaries win on duplicate keys. Ad attribution is shared state: the
 * GUID fields below link a click to its display, end and conversion, and Calculator's CVA-offer
 * and SINK GUID slots, keyed by currency name or item id, are set by ad conversions and purchases
 * and read by later source events. StartUp must run before events are sent because it starts the
 * Kontagent session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Analytics;
using Zenmetor.Kontagent;
using Zenmetor;
using Zenmetor.Plugins.AStats;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.AssetBundles;

namespace Services
{
	//=================================== Kontagent events service
	public class  Kontagent : Service
	{
		/// <summary>
		/// Named logger singleton; the constructor only sets the name "GlobalLogger.Kontagent".
		/// </summary>
		public class Logger: LoggerSingleton<Kontagent.Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.Kontagent");
			}
		}
		
		public TutorialAnalytics tutorial = new TutorialAnalytics();
		//ads
		private CVAOfferRef _currentCVAOffer = null;
		/// <summary>
		/// GUID of the pending PlayHaven video offer: created by AD__AD_DISPLAY_VGP, used and
		/// emptied by AD__AD_CLICKED_VGP, so a click with no display before it logs an empty guid.
		/// </summary>
		private string _vgpGUID = string.Empty;
		/// <summary>
		/// GUID of the current video ad: a new one is made by each AD__AD_CLICKED overload,
		/// AD__AD_DISPLAY reuses it, and RegisterEndWatchingVideo hands it to Calculator and
		/// empties it; _currentCVAOffer, set by the CVA click and nulled by the partner click,
		/// decides which path it takes.
		/// </summary>
		private string _videoAdsGUID = string.Empty; 
        /// <summary>
        /// Partner names are sent as text through ToString, for example "ADCOLONY" as ad_type and
        /// campaign_id.
        /// </summary>
        public enum AD_Partners
        {
            NONE,
			ADCOLONY,
			FLURRYADS,
        }
		/// <summary>
		/// The member name becomes st3 of the reason-based ECO__CURRENCY_SINK event.
		/// </summary>
		public enum SINK_REASON
		{
			DEFENSE_FAILURE,
			PVP_OPPONENT,
			SC_CONVERSION,
			TC_CONVERSION,
		}
		/// <summary>
		/// Unlike the purchase events below, this one has no jailbreak check; st3 is the current
		/// screen and no value is sent.
		/// </summary>
		public void IAPS__ADD_CURRENCY_BTN_CLICKED(global::Analytics.IAPContext context)
		{
			LogEvent("IAP", "IAP_ADD_CURRENCY_CLICKED", string.Empty, Calculator.CurrentScreen(), null, Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
		}
		
		/// <summary>
		/// All four purchase events are skipped entirely on a jailbroken device; st3 is the pack
		/// and the value is its cost.
		/// </summary>
		public void IAPS__PURCHASE_CLICKED(global::Analytics.IAPContext context)
		{
			if(Integrity.IsJailbroken())
				return;
			
			LogEvent("IAP", "IAP_PURCHASE_CLICKED", string.Empty ,Calculator.IAPPack(context), Calculator.IAPCost(context), Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
		}
		
		public void IAPS__PURCHASE_CANCELED(global::Analytics.IAPContext context)
		{
			if(Integrity.IsJailbroken())
				return;
			
			LogEvent("IAP", "IAP_CANCEL_CLICKED", string.Empty, Calculator.IAPPack(context), Calculator.IAPCost(context), Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
		}

		public void IAPS__PURCHASE_FAILED(global::Analytics.IAPContext context)
		{
			if(Integrity.IsJailbroken())
				return;
			
			LogEvent("IAP", "IAP_FAIL", string.Empty, Calculator.IAPPack(context), Calculator.IAPCost(context), Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
		}
		
		public void IAPS__PURCHASE_SUCCESSED(global::Analytics.IAPContext context)
		{
			if(Integrity.IsJailbroken())
				return;
			
			LogEvent("IAP", "IAP_SUCCESS", string.Empty, Calculator.IAPPack(context), Calculator.IAPCost(context), Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
			// Revenue is sent in whole cents: a default price of 4.99 gives 4.99*100 ≈ 498.99997,
			// which rounds to 499.
			Zenmetor.Plugins.AStats.Kontagent.TrackRevenueInCents(Mathf.RoundToInt(context.iap.Get_default_price()*100));
		}	
		
		/// <summary>
		/// IAP data goes first, so its keys win over the same keys in the later sources; the short
		/// default data sits ahead of all of them.
		/// </summary>
		Dictionary<string, string> MergeDataForIAPEvents(global::Analytics.IAPContext context)
		{
			return MergeWithDefault(false, 
				          	Data.GetIAPData(context, true),
				          	Data.GetBaseDefenseData(false),
				    		Data.GetCustomPlayerData(false),
				    		Data.GetCustomWeaponData(false),
				    		Data.GetPvPData(false),
				    		Data.GetWeaponUpgradesData(),
				    		Data.GetNavigationData()
							);
		}
		
		/// <summary>
		/// Entry point for currency gains; the ad GUID is looked up under the currency's enum name
		/// ("hc", "sc" or "tc", the same keys AD__AD_CONVERSION sets) and then set to empty, so one
		/// stored GUID is read once.
		/// </summary>
		public void ECO__CURRENCY_ACQUIRED(int amount, CountableItem.Type currency, CurrencySource source)
		{
			//making context
			EconomyContext context = new EconomyContext();
			context.currencyAmount = amount;
			context.currencyType = currency;
			context.currencySource = source;
			context.sourceName = source.ToString();
			
			//receiving ad info
			Calculator.ADContext adContext = new Calculator.ADContext();
			adContext.ad_guid = Calculator.GetCVAOfferGUID(currency.ToString());
			Calculator.SetCVAOfferGUID(currency.ToString(), string.Empty);
			
			//sending event
			switch (currency)
			{
			case CountableItem.Type.hc:
				ECO__HC_ACQUIRED(context, adContext);
				break;	
			case CountableItem.Type.sc:
				ECO__SC_ACQUIRED(context, adContext);
				break;  
			case CountableItem.Type.tc:
				ECO__TC_ACQUIRED(context, adContext);
				break;  
			default:
				Assertion.Fail("Unhandled state");
				break;
			}
		}

		/// <summary>
		/// Spend paid for a store item; during the tutorial, zero-cost spends are dropped. With a
		/// null item, the context holds only the amount and currency type.
		/// </summary>
		public void ECO__CURRENCY_SINK(int amount,CountableItem.Type currency, StoreItemRef storeItemRef)
		{
			if(TutorialProps.InProgress && amount==0)
				return;
			
			EconomyContext context = new EconomyContext();
			
			//making context
			context.currencyAmount = amount;
			context.currencyType = currency;
			if(storeItemRef != null)
			{
				context.itemRef = storeItemRef;
				context.itemId = storeItemRef.Get_item_id();
				context.itemCategoryId = storeItemRef.Get_category_id();
				context.itemAmount = storeItemRef.Get_amount();
				context.sourceName = context.itemId;
				
				//setting up items in items-pack
				string sink_guid = Calculator.CreateSINK_GUID(context.itemId);
				if(storeItemRef is ItemPackRef)
				{
					foreach(string item_id in (storeItemRef as ItemPackRef).store_item_ids)
					{
						StoreItemRef child_item_ref = Env.play.reference.Get<StoreItemRef>(item_id);
						Calculator.SetSINK_GUID(child_item_ref.Get_item_id(), sink_guid);
					}
				}
			}
			
			// OnItemBought runs before the event is built, and only when an item is present.
			if(storeItemRef != null)
				Calculator.OnItemBought(storeItemRef, currency ,amount);
			
			//sending event
			switch (currency)
			{
			case CountableItem.Type.hc:
				ECO__HC_SINK(context);
				break;	
			case CountableItem.Type.sc:
				ECO__SC_SINK(context);
				break;  
			case CountableItem.Type.tc:
				ECO__TC_SINK(context);
				break;  
			default:
				Assertion.Fail("Unhandled state");
				break;
			}
		}
		
		/// <summary>
		/// Spend with no item, such as a lost defense or a conversion; st3 is the reason name and
		/// st1 the payer string.
		/// </summary>
		public void ECO__CURRENCY_SINK(int amount,CountableItem.Type currency, SINK_REASON reason)
		{
			if(TutorialProps.InProgress && amount==0)
				return;
			
			EconomyContext context = new EconomyContext();
			//making context
			context.currencyAmount = amount;
			context.currencyType = currency;
			
			//sendin event
			string st2 = string.Empty;
			switch (currency)
			{
			case CountableItem.Type.hc:
				st2 = "HC_SINK";
				break;	
			case CountableItem.Type.sc:
				st2 = "SC_SINK";
				break;  
			case CountableItem.Type.tc:
				st2 = "TC_SINK";
				break;  
			default:
				Assertion.Fail("Unhandled state");
				break;
			}

			LogEvent("ECO", st2, Calculator.GetPayersString(), reason.ToString(),
				     context.currencyAmount, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
		}
		
		/// <summary>
		/// Needs a non-null item; it fills only the item fields, so no currency amount or source is
		/// set, and then it calls the context overload.
		/// </summary>
		public void ECO__ITEM_SOURCE(StoreItemRef storeItemRef)
		{
			EconomyContext context = new EconomyContext();
			//making context
			context.itemRef = storeItemRef;
			context.itemId = storeItemRef.Get_item_id();
			context.itemCategoryId = storeItemRef.Get_category_id();
			context.itemAmount = storeItemRef.Get_amount();
			ECO__ITEM_SOURCE(context);
		}
		
		/// <summary>
		/// For hard currency, st3 is the currency source name, for example "VIDEOADS" when called
		/// from AD__AD_CONVERSION.
		/// </summary>
		public void ECO__HC_ACQUIRED(EconomyContext context, Calculator.ADContext adContext)
		{
			LogEvent("ECO", "HC_SOURCE", string.Empty, context.currencySource.ToString(), 
				     context.currencyAmount, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveCurrency));
		}

		/// <summary>
		/// Sink events send the item name as st3 and fall back to the event name when it is empty,
		/// for example when the reason overload or a null item left no item in the context.
		/// </summary>
		public void ECO__HC_SINK(EconomyContext context)
		{
			string item_name = Calculator.GetItemName(context);
            LogEvent("ECO", "HC_SINK", Calculator.GetPayersString(), string.IsNullOrEmpty(item_name)? "HC_SINK" : item_name, 
				     context.currencyAmount, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
		}

		public void ECO__SC_ACQUIRED(EconomyContext context, Calculator.ADContext adContext)
		{
			// Soft-currency gains always send the fixed st3 "SC_SOURCE", whatever the source.
			LogEvent("ECO", "SC_SOURCE", string.Empty, "SC_SOURCE", 
				     context.currencyAmount, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveCurrency));
		}

		public void ECO__SC_SINK(EconomyContext context)
		{
			string item_name = Calculator.GetItemName(context);
			LogEvent("ECO", "SC_SINK", Calculator.GetPayersString(), string.IsNullOrEmpty(item_name)?"SC_SINK" : item_name, 
				     context.currencyAmount, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
		}

		/// <summary>
		/// Third-currency gains send the source name only for STEAL_VAULT and STEAL_SUPPLY; every
		/// other source becomes "TC_SOURCE".
		/// </summary>
		public void ECO__TC_ACQUIRED(EconomyContext context, Calculator.ADContext adContext)
		{
			LogEvent("ECO", "TC_SOURCE",string.Empty,
				     context.currencySource==CurrencySource.STEAL_VAULT ||
				     context.currencySource==CurrencySource.STEAL_SUPPLY
				     ? context.currencySource.ToString() : "TC_SOURCE", 
				     context.currencyAmount, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveCurrency));
		}

		public void ECO__TC_SINK(EconomyContext context)
		{
			string item_name = Calculator.GetItemName(context);
			LogEvent("ECO", "TC_SINK", Calculator.GetPayersString(), string.IsNullOrEmpty(item_name)?"TC_SINK" : item_name, 
				     context.currencyAmount, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
		}
		
		/// <summary>
		/// The ad GUID is read under the store ref id (the key AD__AD_CONVERSION(CVAOfferRef) sets
		/// for reward items) and cleared under that id, or under itemId when there is no ref; a
		/// non-empty GUID changes sourceName to "VIDEOADS".
		/// </summary>
		public void ECO__ITEM_SOURCE(EconomyContext context)
		{
			//receiving ad info
			Calculator.ADContext adContext = new Calculator.ADContext();
			adContext.ad_guid = context.itemRef != null? Calculator.GetCVAOfferGUID(context.itemRef.id) : string.Empty;
			Calculator.SetCVAOfferGUID(context.itemRef != null ? context.itemRef.id : context.itemId, string.Empty);
			if(!string.IsNullOrEmpty(adContext.ad_guid))
				context.sourceName = "VIDEOADS";
			
			string item_name = Calculator.GetItemName(context);
			// The value is the item amount, and st3 falls back to the raw item id when there is no
			// name.
			LogEvent("ECO", "ITEM_SOURCE", string.Empty, string.IsNullOrEmpty(item_name) ? context.itemId : item_name, 
				     context.itemAmount, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveItem));
		}
		
		/// <summary>
		/// Accepts any entity ref: store items report their item and category ids, and other refs
		/// report their id and their ref class name as the category.
		/// </summary>
		public void ECO__ITEM_RECOMMENDED(EntityRef itemRef)
		{			
			string item_id = string.Empty;
			string category_id = string.Empty;
			if(itemRef is StoreItemRef)
			{
				item_id = (itemRef as StoreItemRef).Get_item_id();
				category_id = (itemRef as StoreItemRef).Get_category_id();
			}
			else
			{
				item_id = itemRef.id;
				// TrimEnd removes any trailing 'R', 'e' or 'f' characters, not the exact suffix,
				// so "WeaponRef" becomes "Weapon", but a class name ending in 'e' or 'f' before
				// "Ref" loses that letter too.
				category_id = itemRef.refClass.TrimEnd("Ref".ToCharArray());
			}

			//making context
			EconomyContext context = new EconomyContext();
			context.itemId = item_id;
			context.itemCategoryId = category_id;

			LogEvent("ECO", "ITEM_RECOMMENDED", string.Empty, string.IsNullOrEmpty(item_id) ? "ITEM_RECOMMENDED" : item_id, 
				     null, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(null, context, EconomyTransaction.ReceiveItem));
		}

		/// <summary>
		/// Only the item and category ids are set, with no value; like ITEM_RECOMMENDED, it is
		/// tagged as ReceiveItem.
		/// </summary>
		public void ECO__ITEM_RECOMMENDED_CLICKED(StoreItemRef storeItemRef)
		{
			//making context
			EconomyContext context = new EconomyContext();
			context.itemId = storeItemRef.Get_item_id();
			context.itemCategoryId = storeItemRef.Get_category_id();
			
			LogEvent("ECO", "ITEM_RECOMMENDED_CLICKED", string.Empty, string.IsNullOrEmpty(context.itemId) ? "ITEM_RECOMMENDED_CLICKED" : context.itemId, 
				     null, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForEconomyEvents(null, context, EconomyTransaction.ReceiveItem));
		}

		/// <summary>
		/// A null ad context is replaced by a default one, so GetADData always receives a value.
		/// Base-defense data is sent in full only when an item of category "b_u" is received.
		/// </summary>
		Dictionary <string, string> MergeDataForEconomyEvents(Calculator.ADContext? adContext, EconomyContext context, EconomyTransaction transaction)
		{
			if(adContext==null)
				adContext = new Calculator.ADContext();
			
			bool isBaseDefForLootBoxContent = transaction == EconomyTransaction.ReceiveItem && context.itemCategoryId == "b_u";
			
			var data = MergeWithDefault(false,
							Data.GetEconomyData(context, transaction, true),
				          	Data.GetBaseDefenseData(isBaseDefForLootBoxContent),
				    		Data.GetCustomPlayerData(false),
				    		Data.GetCustomWeaponData(false),
				    		Data.GetPvPData(false),
				    		Data.GetWeaponUpgradesData(),
				    		Data.GetNavigationData(),
				    		Data.GetADData((Calculator.ADContext)adContext)
							);
			
			//exceptional case
			if (context.currencySource == CurrencySource.CONVERSION)
			{
				if (context.currencyType== CountableItem.Type.sc && data.ContainsKey("sc"))
					data["sc"] = (int.Parse(data["sc"]) + context.currencyAmount).ToString();
				else if (context.currencyType== CountableItem.Type.tc && data.ContainsKey("thirdc"))
					data["thirdc"] = (int.Parse(data["thirdc"]) + context.currencyAmount).ToString();
			}
			
			return data;
		}

		public void PROG__MISSION_STARTED()
		{
			// A NAVIGATION event to "gameplay" is sent before MISSION_STARTED, so starting a
			// mission produces two events.
			NAV__NAVIGATION("gameplay");
			Calculator.OnGameplayStarted();
			//st1='NONE' st2='MISSION_STARTED' st3='MISSION_STARTED'  V=NONE  L=Valid mission level  all paramters
			LogEvent("PROG", "MISSION_STARTED", string.Empty, "MISSION_STARTED", null, Calculator.GetLastPlayedMissionLevel(),
				     MergeDataForProgressionEvents(false));
		}
		
		public void PROG__MISSION_STARTED__PVP(int opponentVP)
		{
			NAV__NAVIGATION("gameplay");
			Calculator.OnPVPStarted();
			Calculator.OnGameplayStarted();
			// PvP progression events always use the fixed level 200 instead of a mission level;
			// OnPVPStarted runs before OnGameplayStarted.
			LogEvent("PROG", "MISSION_STARTED", "PVP", "MISSION_STARTED", null, 200, MergePVPDataForProgressionEvents(false));
		}

		public void PROG__MISSION_ENDED(bool win, bool pvp)
		{
			string st_1 = pvp ? "PVP" : string.Empty;
			// Navigation to "menu" is logged first. A win sends st3 "MISSION_COMPLETED" and a loss
			// sends Calculator.FailReason(); both use the full custom-player data.
			NAV__NAVIGATION("menu");
			if(win)
				LogEvent("PROG", "MISSION_COMPLETED", st_1, "MISSION_COMPLETED", null, pvp ? 200 : Calculator.GetLastPlayedMissionLevel(), pvp ? MergePVPDataForProgressionEvents(true) : MergeDataForProgressionEvents(true));
			else
				LogEvent("PROG", "MISSION_FAILED", st_1, Calculator.FailReason(), null, pvp ? 200 : Calculator.GetLastPlayedMissionLevel(), pvp ? MergePVPDataForProgressionEvents(true) : MergeDataForProgressionEvents(true));
		}

		public void PROG__LEVEL_UP(int newLevel)
		{
			// The new level is sent as L, which LogEvent narrows to a byte.
			LogEvent("PROG", "LEVEL_UP", "PLAYER", "LEVEL_UP", null, newLevel, MergeFullDataForProgressionEvents(false));
		}

		public void PROG__MATCH_MAKING(bool revenge)
		{
			// The revenge flag is stored before the event, so matchmaking data built afterwards
			// can use it.
			Calculator.SetRevenge(revenge);
			LogEvent("PROG", "MATCH_MAKING", string.Empty, "MATCH_MAKING", null, Calculator.GetLastPlayedMissionLevel(), MergeFullPVPDataForProgressionEvents(false));
		}
		
		public void PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason reason)
		{
			// The failure reason is st1 and st3 is empty.
			LogEvent("PROG", "MATCH_MAKING_FAIL", reason.ToString(), string.Empty ,null, Calculator.GetLastPlayedMissionLevel(), MergeFullPVPDataForProgressionEvents(false));
		}

		Dictionary <string, string> MergeDataForProgressionEvents(bool full_cpst)
		{
			return MergeWithDefault(true, 
				    		Data.GetCustomPlayerData(full_cpst),
				    		Data.GetCustomWeaponData(true),
				    		Data.GetPvPData(false),
				    		Data.GetNavigationData());
		}
		/// <summary>
		/// Uses the same sources and arguments as MergeDataForProgressionEvents.
		/// </summary>
		Dictionary <string, string> MergeFullDataForProgressionEvents(bool full_cpst)
		{
			return MergeWithDefault(true, 
				    		Data.GetCustomPlayerData(full_cpst),
				    		Data.GetCustomWeaponData(true),
				    		Data.GetPvPData(false),
				    		Data.GetNavigationData());
		}
		/// <summary>
		/// PvP form: full PvP data plus weapon upgrades, and no navigation data.
		/// </summary>
		Dictionary <string, string> MergePVPDataForProgressionEvents(bool full_cpst)
		{
			return MergeWithDefault(true, 
				          	Data.GetCustomPlayerData(full_cpst),
				    		Data.GetCustomWeaponData(true),
				    		Data.GetPvPData(true),
				    		Data.GetWeaponUpgradesData());
		}
		/// <summary>
		/// Used for matchmaking: full_cpst only controls the base-defense part, and custom-player
		/// data is always full.
		/// </summary>
		Dictionary <string, string> MergeFullPVPDataForProgressionEvents(bool full_cpst)
		{
			return MergeWithDefault(true, 
					      	Data.GetBaseDefenseData(full_cpst),
				          	Data.GetCustomPlayerData(true),
				    		Data.GetCustomWeaponData(true),
				    		Data.GetPvPData(true),
				    		Data.GetWeaponUpgradesData(),
				    		Data.GetNavigationData());
		}
		
		public void CUSTOM__DROP_CONTENT(string box_item_id, string reward_item_id)
		{
			// The reward takes over the box's sink GUID, so a chain such as pack → box → reward
			// keeps the GUID that was created at purchase.
			Calculator.SetSINK_GUID(reward_item_id, Calculator.GetSINK_GUID(box_item_id) );
			Calculator.SetMBox(box_item_id, reward_item_id);
			
			//st1='NONE' st2='DROP_CONTENT' st3='CONTENT_TYPE'  V=NONE  L=Valid mission level  all paramters
			LogEvent("CUSTOM", "DROP_CONTENT", "CONTENT_TYPE", box_item_id /*item(common or lootbox)_id*/, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForCustomEvents());
		}
		
		public void CUSTOM__MBOX_CONTENT(string box_item_id)
		{
			MysteryBoxRef box_ref = Env.play.reference.Get<MysteryBoxRef>(box_item_id);
			// Only the first entry of the mystery box is recorded; an empty items list makes
			// First() throw.
			StoreItemRef item = Env.play.reference.Get<StoreItemRef>(box_ref.items.First().storeItemId);
			Calculator.SetMBox(box_item_id, item.id);
			
			//st1='NONE' st2='MBOX_CONTENT' st3='MBOX_TYPE'  V=NONE  L=Valid mission level  all paramters
			LogEvent("CUSTOM", "MBOX_CONTENT", "MBOX_TYPE", box_item_id, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForCustomEvents());
		}
		
		Dictionary <string, string> MergeDataForCustomEvents()
		{
			// Mystery-box data comes first, so its keys win.
			return MergeWithDefault(false, 
				          	Data.GetMBData(),
				          	Data.GetBaseDefenseData(false),
				    		Data.GetCustomPlayerData(false),
				    		Data.GetCustomWeaponData(false),
				    		Data.GetPvPData(false),
				    		Data.GetWeaponUpgradesData(),
				    		Data.GetNavigationData()
							);
		}
		
		public void APP__TDB()
		{
			//st1='NONE' st2='TDB' st3='TDB'  V=NONE  L=Valid mission level  all paramters
			LogEvent("APP", "TDB", "TDB", "TDB", null, Calculator.GetLastPlayedMissionLevel(), Data.GetDefaultData(false));
		}
		
		public void APP__GAME_PLAYER_INFO()
		{
			// Nothing is sent while Env.play.rules is null.
			if(Env.play.rules != null)
				LogEvent("APP", "GAME_PLAYER_INFO", string.Empty, "GAME_PLAYER_INFO", null, Calculator.GetLastPlayedMissionLevel(), MergeWithDefault(false, 
				    		Data.GetBaseDefenseData(false),
				    		Data.GetCustomPlayerData(false),
				    		Data.GetCustomWeaponData(false),
				    		Data.GetPvPData(false),
				    		Data.GetNavigationData()
							)
				        );
		}
		
		public void AD__AD_CLICKED(Kontagent.AD_Partners partner)
		{
			// A partner click drops any CVA offer, so display and end-of-video take the partner
			// path.
			_currentCVAOffer = null;  //remove Cva offer
			_videoAdsGUID = Calculator.GetRandomGUID();
			global::Analytics.Calculator.ADContext context = new global::Analytics.Calculator.ADContext()
			{
			  ad_guid = _videoAdsGUID, 
			  ad_type = partner.ToString(),  
			  campaign_id = partner.ToString(), 
			  conversion_award = string.Empty, 
			  conversion_revenue = string.Empty, 
			  freq_cap = string.Empty 
			};
			LogEvent("AD", "AD_CLICKED", "VIDEO", string.Empty, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}
		
		/// <summary>
		/// Remembers the offer for AD__AD_DISPLAY and RegisterEndWatchingVideo. A null offer gives
		/// an empty ad_type and campaign; otherwise the campaign is always ADCOLONY.
		/// </summary>
		public void AD__AD_CLICKED(CVAOfferRef offer)
		{
			_currentCVAOffer = offer;
			_videoAdsGUID = Calculator.GetRandomGUID();
			global::Analytics.Calculator.ADContext context = new global::Analytics.Calculator.ADContext()
			{
			  ad_guid = _videoAdsGUID, 
			  ad_type = offer!=null? GetCVAType(offer) : string.Empty,  
			  campaign_id = offer!=null? AD_Partners.ADCOLONY.ToString() : string.Empty, 
			  conversion_award = string.Empty, 
			  conversion_revenue = string.Empty, 
			  freq_cap = string.Empty 
			};
			LogEvent("AD", "AD_CLICKED", "VIDEO", string.Empty, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

        /// <summary>
        /// Reuses the GUID from the last click, which is empty if no click came since the last
        /// RegisterEndWatchingVideo; ad_type is the CVA type when an offer is pending.
        /// </summary>
        public void AD__AD_DISPLAY(Kontagent.AD_Partners partner)
        {
			string ad_type = partner.ToString();
			if(_currentCVAOffer != null)
				ad_type = GetCVAType(_currentCVAOffer);
			
			Calculator.ADContext context = new Calculator.ADContext() 
			{	ad_guid = _videoAdsGUID, 
				ad_type = ad_type,
				campaign_id = partner.ToString(),
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty
			};
			LogEvent("AD", "AD_DISPLAY", "VIDEO", ad_type, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
        }

		public void RegisterEndWatchingVideo(Kontagent.AD_Partners partner)
		{
			  // With a CVA offer, the GUID is stored under the offer's type string, which
			  // AD__AD_CONVERSION(CVAOfferRef) later reads; otherwise Calculator.EndWatchVideo
			  // receives the partner and the GUID.
			  if (_currentCVAOffer != null) {
						Calculator.SetCVAOfferGUID (GetCVAType (_currentCVAOffer), _videoAdsGUID);
				} else {
						Calculator.EndWatchVideo(partner, _videoAdsGUID);
				}
				// Both fields are reset, so the next display needs a new click.
				_videoAdsGUID = string.Empty;
				_currentCVAOffer = null;
		}

		public void AD__AD_DISPLAY_VGP(string productId)
		{
			//st1='PLAYHAVEN' st2='AD_DISPLAY' st3='PLAYHAVEN_VIDEO_OFFER' V=NONE L=Valid mission level and all parameters
			string ad_type = productId.Replace("com.zenmetor.contractkiller3.", string.Empty);
			_vgpGUID = Calculator.GetRandomGUID();
			Calculator.ADContext context = new Calculator.ADContext()
			{	ad_guid = _vgpGUID, 
				ad_type = ad_type,
				campaign_id = "PLAYHAVEN",
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty
			};
			LogEvent("AD", "AD_DISPLAY", "PLAYHAVEN", ad_type, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

		public void AD__AD_CLICKED_VGP(string productId)
		{
			//st1='PLAYHAVEN' st2='AD_CLICKED' st3='PLAYHAVEN_VIDEO_OFFER' V=NONE L=Valid mission level and all parameters
			string ad_type = productId.Replace("com.zenmetor.contractkiller3.", string.Empty);
			Calculator.ADContext context = new Calculator.ADContext()
			{	ad_guid = _vgpGUID, 
				ad_type = ad_type,
				campaign_id = "PLAYHAVEN",
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty
			};
			// The GUID is emptied after use, so a second click without a new display logs an empty
			// guid.
			_vgpGUID = string.Empty;
			LogEvent("AD", "AD_CLICKED", "PLAYHAVEN", ad_type, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}
		
		public void AD__AD_CONVERSION(int amount)
		{
			// Amounts of zero or less are ignored; because of this check and the foreach, an empty
			// list of watched videos divides nothing.
			if (amount > 0)
			{
				Dictionary <string, string> watched_videos = Calculator.GetWatchedVideoPartners();

				foreach (var video in watched_videos)
				{
					Calculator.ADContext context = new Calculator.ADContext() { 	ad_guid = video.Key, 
																					ad_type = video.Value,
																					campaign_id = video.Value,
																					conversion_award = "HC",
																					conversion_revenue = string.Empty,
																					freq_cap = string.Empty
																		};

					// Each video's GUID goes into the "hc" slot just before ECO__CURRENCY_ACQUIRED
					// reads and clears it, so each share is tied to its own video.
					Calculator.SetCVAOfferGUID("hc", video.Key);
					Calculator.SetSINK_GUID("hc", string.Empty);

					AD__AD_CONVERSION(video.Value, context);
					// The amount is split with integer division: 10 HC over 3 videos logs 3 each,
					// and the remaining 1 is not reported.
					ECO__CURRENCY_ACQUIRED(amount/watched_videos.Count, CountableItem.Type.hc, CurrencySource.VIDEOADS);
                }

				// The watched list is cleared only after every video has been logged.
				Calculator.ClearWatchVideoList();
			}
		}
		
		public void AD__AD_CONVERSION(CVAOfferRef offer)
		{
			// With a null offer, the type and the GUID key fall back to "ADCOLONY" and no reward
			// slots are set.
			string ad_type = AD_Partners.ADCOLONY.ToString();
			if(offer !=null)
				ad_type = GetCVAType(offer);
			
			Calculator.ADContext context = new Calculator.ADContext() 
			{	ad_guid = Calculator.GetCVAOfferGUID(ad_type), 
				ad_type = ad_type,
				campaign_id = AD_Partners.ADCOLONY.ToString(),
				conversion_award = "ITEM",
				conversion_revenue = string.Empty,
				freq_cap = string.Empty
			};

			if (offer != null)
			{
				// The conversion GUID is copied to each reward part's key (sc, hc, tc or store
				// item id) and the matching sink GUID is emptied, so the following source events
				// are tied to this ad.
				RewardRef reward = Env.play.reference.Find<RewardRef>(offer.rewardItemId);
				if (reward.sc > 0)
				{
					Calculator.SetCVAOfferGUID("sc", context.ad_guid);
					Calculator.SetSINK_GUID("sc", string.Empty);
				}
				if (reward.hc > 0)
				{
					Calculator.SetCVAOfferGUID("hc", context.ad_guid);
					Calculator.SetSINK_GUID("hc", string.Empty);
				}
				if (reward.tc > 0)
				{
					Calculator.SetCVAOfferGUID("tc", context.ad_guid);
					Calculator.SetSINK_GUID("tc", string.Empty);
				}
				if (reward.store_item_ids.Count > 0)
				{
					foreach (string item_id in reward.store_item_ids)
					{
						Calculator.SetCVAOfferGUID(item_id, context.ad_guid);
						Calculator.SetSINK_GUID(item_id, string.Empty);
					}
				}
			}
			AD__AD_CONVERSION(ad_type, context);
		}
		
		public void AD__AD_CONVERSION(string name, Calculator.ADContext context)
		{
			// Shared sender for both conversion paths; st3 is the partner or CVA type.
			LogEvent("AD", "AD_CONVERSION", "VIDEO", name, null, Calculator.GetLastPlayedMissionLevel() , MergeDataForADEvents(context));
		}

		/// <summary>
		/// Gives map type plus mission result, for example the two enum names joined, or else the
		/// energy event type, or else "CVA_OFFER_NONE". Click, end and conversion all use it, so
		/// the GUID key matches only while the offer is unchanged.
		/// </summary>
		string GetCVAType(CVAOfferRef offer)
		{
			if(offer.mapType != CVAOfferRef.MissionMapType.None)
				return offer.mapType.ToString()+offer.missionResult.ToString();
			else
				return offer.energyEventType != CVAOfferRef.EnergyEventType.None ? 
					offer.energyEventType.ToString() : "CVA_OFFER_NONE";
		}
		
		Dictionary <string, string> MergeDataForADEvents(Calculator.ADContext context)
		{
			// Navigation data comes before ad data, so navigation keys win.
			return MergeWithDefault(false, 
				    		Data.GetNavigationData(),
				    		Data.GetADData(context)
							);
		}
		
		//=================================== Unity3D push service
		public void PUSH__PUSH_TRANSMISSION(string idString)
		{
			// The push id is saved before the payload is built.
			Calculator.SavePushContent(idString);
			LogEvent("PUSH", "PUSH_TRANSMISSION", string.Empty, "PUSH_TRANSMISSION", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForPUSHEvents());
		}
		
		public void PUSH__PUSH_DISPLAY()
		{
			// Display and click change no state; they only log.
			LogEvent("PUSH", "PUSH_DISPLAY", string.Empty, "PUSH_DISPLAY", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForPUSHEvents());
		}
		
		public void PUSH__PUSH_CLICKED()
		{
			LogEvent("PUSH", "PUSH_CLICKED", string.Empty, "PUSH_CLICKED", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForPUSHEvents());
		}
		
		Dictionary <string, string> MergeDataForPUSHEvents()
		{
			return MergeWithDefault(false, 
				    		Data.GetNavigationData(),
				    		Data.GetPUSHData()
							);
		}
		
		//=================================== Zenmetor.development events service
		public void BUNDLES_START(string url)
		{
			Dictionary<string, string> strings = new Dictionary<string, string>();
			strings.Add("url", url);
			// Sends no default data and no st2 or level; the payload is just the URL.
			LogEvent("DCP", null, null, "BUNDLES_START", null, null, strings);
		}
		
		public void BUNDLES_END(DateTime startTime, IndexInfo indexInfo)
		{
			// Only the Succeeded state counts as "success".
			string success = indexInfo.state==IndexInfo.State.Succeeded? "success" : "fail";
			string networkType = Calculator.GetNetworkType();
			
			double delta_time = Calculator.GetSpentSeconds(startTime);
			int int_delta_time = Calculator.Round(delta_time);
			string time_interval = Calculator.GetTimeInterval(delta_time);
			
			// Only bundles marked JustCached are counted, so the size covers this run's downloads;
			// for example 1536000 bytes gives 1500 KB by integer division.
			long totalDowloadedBytes = 0;
			if(indexInfo.assetBundleInfo != null)
			{
				IEnumerator<AssetBundleInfo> enumerator = indexInfo.assetBundleInfo.GetEnumerator();
				while (enumerator.MoveNext()) 
				{
					AssetBundleInfo info = enumerator.Current;
					if (info.downloadInfo.cacheStatus == global::Zenmetor.AssetBundles.DownloadManager.Info.CacheStatus.JustCached) 						totalDowloadedBytes += info.Size;		
				}
			}
			long kbytes = totalDowloadedBytes / 1024;
			
			Dictionary<string, string> strings = new Dictionary<string, string>();
			strings.Add("source", indexInfo.source.ToString());
			// Missing tags or hashes are sent as "none".
			strings.Add("loaded_tag", indexInfo.BuildTag ?? "none");
			strings.Add("cached_hash", indexInfo.PreviouslyCachedContentHash ?? "none");
			strings.Add("loaded_hash", indexInfo.ContentHash ?? "none");
			strings.Add("time_bracket", time_interval);
			strings.Add("download_size_kbytes", kbytes.ToString());
			
			// The seconds value is capped at 255 because LogEvent stores the level as a byte; 300
			// s is sent as 255.
			LogEvent("DCP", "BUNDLES_END", success, networkType, null, (int_delta_time<255)? int_delta_time : 255, strings);
		}
		
		Dictionary <string, string> MergeDataForBD(Dictionary <string, string> strings)
		{
			// The caller's strings come first, so they win over default and player data.
			return MergeWithDefault(false, 
				    		strings,
				    		Data.GetCustomPlayerData(false),
				    		Data.GetNavigationData()
							);
		}
		
		//=================================== ZENMETOR Analytic 2.0
		
		public void NAV__NAVIGATION(string screenTo)
        {
			// Navigation is stored before the event, and other events call this first when the
			// screen changes.
			Calculator.SetNavigation(screenTo);
			//st1='NONE' st2='NAVIGATION' st3='NAVIGATION'  V=NONE  L=Valid mission level  all paramters
			LogEvent("NAV", "NAVIGATION", string.Empty, "NAVIGATION", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForNavigationEvents());
        }
		
		Dictionary <string, string> MergeDataForNavigationEvents()
		{
			return MergeWithDefault(false, 
				    		Data.GetNavigationData(),
				    		Data.GetBaseDefenseData(false),
				    		Data.GetCustomPlayerData(false),
				    		Data.GetCustomWeaponData(false),
				    		Data.GetPvPData(false),
				    		Data.GetWeaponUpgradesData()
							);
		}
		
		public string UserId()
		{
			// Reads the user id from the Kontagent plugin.
			return Zenmetor.Kontagent.Kontagent.GetUserID();
		}
		
		public void AssignPlaystate(GameState state)
		{
			// Each assigned game state sends GAME_PLAYER_INFO.
			APP__GAME_PLAYER_INFO();
		}
		
		public override void StartUp()
		{
			base.StartUp();
			
			// Session parameters are reset before the Kontagent session starts with the configured
			// id.
			Calculator.ResetSessionParameters();
			//===Kontagent start initialization
			Zenmetor.Kontagent.Kontagent.StartSession(Env.ids.kontagentId);
			//===Kontagent end initialization
		}
		
		/// <summary>
		/// These hooks forward gameplay facts to Calculator, which later progression events read.
		/// </summary>
		public void OnCountableConsumed(global::Zenmetor.ContractKiller3.Model.CountableItem.Type type)
		{
			global::Analytics.Calculator.OnCountableConsumed(type);
		}
		
		public void OnArmorDamaged()
		{
			global::Analytics.Calculator.OnArmorDamaged();
		}
		
		public void OnPlayerReceivedDamage(string enemy, float damage)
		{
			global::Analytics.Calculator.OnPlayerReceivedDamage(enemy, damage);
		}
		
		public void OnObjectiveResult(global::Zenmetor.ContractKiller3.ObjectiveResult result)
		{
			global::Analytics.Calculator.OnObjectiveResult(result);
		}
		
		public override void OnApplicationPause (bool pause)
		{
			// Only resuming sends player info; pausing sends nothing.
			if(pause)
				return;
			
			APP__GAME_PLAYER_INFO();
		}
		
		//----AUXILLYARY METHODS
        public static Dictionary<string, string> Merge(params Dictionary<string, string>[] datas)
        {
            // Earlier dictionaries win: {a:1} then {a:2,b:3} gives {a:1,b:3}. Key order follows
            // the inputs.
            Dictionary<string, string> results = new Dictionary<string, string>();
			foreach(Dictionary<string, string> data in datas)
				foreach(string key in data.Keys)
				{
					if(results.ContainsKey(key))
						continue;
					results.Add(key, data[key]);
				}
            return results;
        }
		
		/// <summary>
		/// The default data is placed first, so its keys win over every caller source; fullDefault
		/// picks its full or short form.
		/// </summary>
		public static Dictionary<string, string> MergeWithDefault(bool fullDefault, params Dictionary<string, string>[] datas)
		{
			List<Dictionary <string, string>> merge_set = new List<Dictionary <string, string>>();
			merge_set.Add(Data.GetDefaultData(fullDefault));
			merge_set.AddArray(datas);
			return Merge(merge_set.ToArray());
		}

		/// <summary>
		/// Maps onto the plugin event builder: name is the event name, value is V, and level is L
		/// cast to byte, so in an unchecked context a level of 256 wraps to 0.
		/// </summary>
		private void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data)
		{
			Zenmetor.Plugins.AStats.Kontagent.LogEvent( name, new KontagentEvent().
			                                          V(value).
			                                          L(level.HasValue ? (byte)level.Value : (byte?)null).
			                                          St1(st1).
			                                          St2(st2).
			                                          St3(st3).
			                                          AddData(data));
		}
	}
}
