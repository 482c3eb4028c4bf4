/*
 * Turns gameplay, economy, purchase, ad, push, social, navigation and content-download activity
 * into analytics events, and fans each one out to a list of senders. Nearly every event method
 * builds an event name plus a key/value payload by merging dictionaries from Data, Calculator and
 * deepLinking, then calls LogEvent. Events logged before UpdateAnalyticState has created the
 * senders are queued in _cachedEvents and replayed in order once the senders are configured.
 * Ad-related methods share state through _currentCVAOffer, _videoAdsGUID, _vgpGUID and GUIDs
 * stored in Calculator, so a video's GUID can be attached to the reward or purchase events that
 * follow it.
 */
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.DynamicContentPipeline;

namespace Services
{
	public class GameAnalytics : Service
	{
		/// <summary>
		/// Looked up from the reference data on every access, so it follows whatever reference
		/// Env.play currently holds.
		/// </summary>
		public string iapAnalyticPrefix { get { return RefUtils.GetString(Env.play.reference, "iap_analytic_prefix"); } }
		/// <summary>
		/// Stays null until UpdateAnalyticState runs; LogEvent treats null as "not ready yet" and
		/// queues events instead of sending them.
		/// </summary>
		private List<IAnalyticSender> _senders;

		/// <summary>
		/// The state argument is not read; assigning a play state only triggers a fresh player-info
		/// event built from the current game state.
		/// </summary>
		public void AssignPlaystate(GameState state)
		{
			APP__GAME_PLAYER_INFO();
		}

		public void OnCountableConsumed(Zenmetor.ContractKiller3.Model.CountableItem.Type type)
		{
			Calculator.OnCountableConsumed(type);
		}

		public void OnArmorDamaged()
		{
			Calculator.OnArmorDamaged();
		}

		public void OnPlayerReceivedDamage(string enemy, float damage)
		{
			Calculator.OnPlayerReceivedDamage(enemy, damage);
		}

		public void OnObjectiveResult(ObjectiveResult result)
		{
			Calculator.OnObjectiveResult(result);
		}

		/// <summary>
		/// Senders are created first and configured from the environment result before the queued
		/// events are replayed, so the replayed events reach configured senders. Because _senders
		/// is no longer null, each replayed LogEvent sends directly rather than re-queueing; the
		/// loop re-reads Count on every pass, so re-queueing would grow the list without end.
		/// </summary>
		public void UpdateAnalyticState(DCPGetEnvironment.Result result)
		{
			TryAddSenders();

			if (_senders != null)
			{
				for (int i = 0; i < _senders.Count; i++)
				{
					_senders[i].LoadFromConfigs(result);
				}
			}

			for (int i = 0; i < _cachedEvents.Count; i++)
			{
				LogEvent(_cachedEvents[i].st1, _cachedEvents[i].st2, _cachedEvents[i].st3, _cachedEvents[i].name, _cachedEvents[i].value, _cachedEvents[i].level, _cachedEvents[i].data, _cachedEvents[i].tutorial);
			}

			// Cleared only after the whole replay, so events are delivered in the order they were
			// logged.
			_cachedEvents.Clear();
		}

		/// <summary>
		/// Concatenates each sender's ids with no separator; returns an empty string while no
		/// senders exist.
		/// </summary>
		public string GetIdsInfo()
		{
			string result = string.Empty;

			if (_senders != null)
			{
				for (int i = 0; i < _senders.Count; i++)
				{
					result += _senders[i].GetIds();
				}
			}

			return result;
		}

		/// <summary>
		/// Creates the two senders only once; later calls keep the existing list and its
		/// configuration.
		/// </summary>
		private void TryAddSenders()
		{
			if (_senders == null)
			{
				_senders = new List<IAnalyticSender>();

				_senders.Add(new KontagentSender());
				_senders.Add(new ZenmetorAnalyticSender());
			}
		}

		/// <summary>
		/// Session counters are reset before the hooks are installed. Both delegates receive level
		/// before value, while LogEvent takes value before level, so the arguments are reordered
		/// here.
		/// </summary>
		public override void StartUp()
		{
			base.StartUp();

			Calculator.ResetSessionParameters();

			DynamicContent.OnAnalyticSender = delegate(string n, string st1, string st2, string st3, int? l, int? v, Dictionary<string, string> d)
			{
				// Events from dynamic content are always logged as non-tutorial.
				LogEvent(st1, st2, st3, n, v, l, d, false);
			};

			Zenmetor.ABTesting.TelbetoABTestingResolver.regularLogEventFallback = delegate(string n, string st1, string st2, string st3, int? l, int? v, Dictionary<string, string> d)
			{
				LogEvent(st1, st2, st3, n, v, l, d);
			};
		}

		/// <summary>
		/// Only a resume (pause == false) logs player info; going to background logs nothing.
		/// </summary>
		public override void OnApplicationPause(bool pause)
		{
			if (pause) return;

			APP__GAME_PLAYER_INFO();
		}

		/// <summary>
		/// The first dictionary that contains a key wins; later values for the same key are
		/// ignored. For example, {a=1} merged with {a=2, b=3} gives {a=1, b=3}.
		/// </summary>
		public static Dictionary<string, string> Merge(params Dictionary<string, string>[] datas)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();

			foreach (var data in datas)
			{
				foreach (var key in data.Keys)
				{
					if (!result.ContainsKey(key))
					{
						result.Add(key, data[key]);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The default data is placed first, so given Merge's first-wins rule, default values take
		/// precedence over any same-named keys in the later dictionaries.
		/// </summary>
		public static Dictionary<string, string> MergeWithDefault(bool fullDefault, params Dictionary<string, string>[] datas)
		{
			List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
			list.Add(Data.GetDefaultData(fullDefault));
			LangUtils.AddArray(list, datas);
			return Merge(list.ToArray());
		}

		/// <summary>
		/// Returns without sending when Integrity.IsJailbroken reports true. Unlike LogEvent,
		/// nothing is queued when senders are missing: the log line reports 0 senders and the
		/// revenue is dropped.
		/// </summary>
		public void TrackRevenue(IAPContext context)
		{
			if (Integrity.IsJailbroken()) return;

			Dictionary<string, string> data = MergeDataForIAPEvents(context);

			// The count printed here includes only senders whose enabled flag is set; the loop
			// below itself does not check that flag.
			LoggerSingleton<LoggerGameAnalytic>.Info("GAME ANALYTIC. AnalyticSenders = " + (_senders != null ? _senders.Count(s => s.enabled) : 0) + " Track revenue : " + Calculator.IAPCost(context) + "|" + Calculator.IAPPack(context) + "|" + Zenmetor.JSON.JSONCodec.Encode(data, false));

			if (_senders != null)
			{
				for (int i = 0; i < _senders.Count; i++)
				{
					_senders[i].TrackRevenue(Calculator.GetLastPlayedMissionLevel(), Calculator.IAPCost(context), Calculator.IAPPack(context), Calculator.GetLastPlayedMissionID(), Calculator.GetLastPlayedMissionType(), Calculator.GetLastPlayedMissionTier(), Calculator.HardCurrencyBalance(), Calculator.SoftCurrencyBalance(), Calculator.TimeInGame(), data);
				}
			}
		}

		/// <summary>
		/// Convenience overload that always logs as non-tutorial.
		/// </summary>
		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data = null)
		{
			LogEvent(st1, st2, st3, name, value, level, data, false);
		}

		/// <summary>
		/// st1, st2, st3, name, value and level are passed through unchanged to every sender. The
		/// tutorial flag only picks which logger records the line, and it is kept in the queue so
		/// replayed events go to the same logger.
		/// </summary>
		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data, bool tutorial)
		{
			if (_senders == null)
			{
				_cachedEvents.Add(new EventData(st1, st2, st3, name, value, level, data, tutorial));
				return;
			}

			if (tutorial)
			{
				LoggerSingleton<LoggerGameAnalyticTutorial>.Info("GAME ANALYTIC TUTORIAL. AnalyticSenders = " + _senders.Count(s => s.enabled) + " : " + st1 + "|" + st2 + "|" + st3 + "|" + name + "|v=" + value + "|l=" + level + "|" + Zenmetor.JSON.JSONCodec.Encode(data, false));
			}
			else
			{
				LoggerSingleton<LoggerGameAnalytic>.Info("GAME ANALYTIC. AnalyticSenders = " + _senders.Count(s => s.enabled) + " : " + st1 + "|" + st2 + "|" + st3 + "|" + name + "|v=" + value + "|l=" + level + "|" + Zenmetor.JSON.JSONCodec.Encode(data, false));
			}

			for (int i = 0; i < _senders.Count; i++)
			{
				_senders[i].LogEvent(st1, st2, st3, name, value, level, data);
			}
		}

		/// <summary>
		/// Unlike the other IAP events, this one has no jailbreak check and uses the current screen
		/// as the event name with no value.
		/// </summary>
		public void IAPS__ADD_CURRENCY_BTN_CLICKED(IAPContext context)
		{
			LogEvent("IAP", "IAP_ADD_CURRENCY_CLICKED", string.Empty, Calculator.CurrentScreen(), null, Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
		}
		
		public void IAPS__PURCHASE_CLICKED(IAPContext context)
		{
			if (Integrity.IsJailbroken()) return;

			LogEvent("IAP", "IAP_PURCHASE_CLICKED", string.Empty, Calculator.IAPPack(context), Calculator.IAPCost(context), Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
		}

		public void IAPS__PURCHASE_CANCELED(IAPContext context)
		{
			if (Integrity.IsJailbroken()) return;

			LogEvent("IAP", "IAP_CANCEL_CLICKED", string.Empty, Calculator.IAPPack(context), Calculator.IAPCost(context), Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
		}

		public void IAPS__PURCHASE_FAILED(IAPContext context)
		{
			if (Integrity.IsJailbroken()) return;

			// Set before MergeDataForIAPEvents builds the payload from this context.
			context.failed = true;
			LogEvent("IAP", "IAP_FAIL", string.Empty, Calculator.IAPPack(context), Calculator.IAPCost(context), Calculator.GetLastPlayedMissionLevel(), MergeDataForIAPEvents(context));
		}

		private Dictionary<string, string> MergeDataForIAPEvents(IAPContext context)
		{
			return GameAnalytics.MergeWithDefault(false, Data.GetIAPData(context, true), Data.GetBaseDefenseData(false), Data.GetCustomPlayerData(false), Data.GetCustomWeaponData(false), Data.GetPvPData(false), Data.GetWeaponUpgradesData(), Data.GetNavigationData(), deepLinking.GetData());
		}

		/// <summary>
		/// Overload for currency that has no store item behind it.
		/// </summary>
		public void ECO__CURRENCY_ACQUIRED(int amount, Zenmetor.ContractKiller3.Model.CountableItem.Type currency, Zenmetor.ContractKiller3.Game.Server.CurrencySource source)
		{
			ECO__CURRENCY_ACQUIRED(amount, currency, source, null);
		}

		public void ECO__CURRENCY_ACQUIRED(int amount, Zenmetor.ContractKiller3.Model.CountableItem.Type currency, Zenmetor.ContractKiller3.Game.Server.CurrencySource source, StoreItemRef storeItemRef)
		{
			// sourceName is the enum's text, for example a source of CONVERSION gives
			// "CONVERSION".
			EconomyContext context = new EconomyContext
			{
				currencyAmount = amount,
				currencyType = currency,
				currencySource = source,
				sourceName = source.ToString()
			};

			if (storeItemRef != null)
			{
				context.itemId = storeItemRef.Get_item_id();
				context.itemCategoryId = storeItemRef.Get_category_id();
			}

			// Takes the ad GUID stored under the currency's name and then clears it, so a video
			// reward is credited to one acquisition event only.
			Calculator.ADContext adContext = new Calculator.ADContext
			{
				ad_guid = Calculator.GetCVAOfferGUID(currency.ToString())
			};
			Calculator.SetCVAOfferGUID(currency.ToString(), string.Empty);

			// Only hc, sc and tc are routed; any other type hits Assertion.Fail and logs nothing.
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
		/// Spending zero during the tutorial is skipped entirely.
		/// </summary>
		public void ECO__CURRENCY_SINK(int amount, Zenmetor.ContractKiller3.Model.CountableItem.Type currency, StoreItemRef storeItemRef)
		{
			if (TutorialProps.InProgress && amount == 0) return;

			EconomyContext context = new EconomyContext()
			{
				currencyAmount = amount,
				currencyType = currency
			};

			if (storeItemRef != null)
			{
				context.itemRef = storeItemRef;
				context.itemId = storeItemRef.Get_item_id();
				context.itemCategoryId = storeItemRef.Get_category_id();
				context.itemAmount = storeItemRef.Get_amount();
				context.sourceName = storeItemRef.Get_item_id();

				// A new sink GUID is created for the bought item. For an item pack, every
				// contained item is given that same GUID, so later events for the contents can be
				// linked back to the pack purchase.
				string sink_guid = Calculator.CreateSINK_GUID(context.itemId);
				if (storeItemRef is ItemPackRef)
				{
					foreach (var itemId in (storeItemRef as ItemPackRef).store_item_ids)
					{
						var itemRef = Env.play.reference.Get<StoreItemRef>(itemId);
						Calculator.SetSINK_GUID(itemRef.Get_item_id(), sink_guid);
					}
				}
			}

			// Calculator is told about the purchase before the sink event is logged.
			if (storeItemRef != null) Calculator.OnItemBought(storeItemRef, currency, amount);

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
		/// Overload used when spending has a reason but no store item.
		/// </summary>
		public void ECO__CURRENCY_SINK(int amount, Zenmetor.ContractKiller3.Model.CountableItem.Type currency, Analytics.SINK_REASON reason)
		{
			ECO__CURRENCY_SINK(amount, currency, reason, null);
		}

		/// <summary>
		/// The event name is the reason's text; sourceName is not set and no sink GUID is created
		/// in this path.
		/// </summary>
		public void ECO__CURRENCY_SINK(int amount, Zenmetor.ContractKiller3.Model.CountableItem.Type currency, Analytics.SINK_REASON reason, StoreItemRef storeItemRef)
		{
			if (TutorialProps.InProgress && amount == 0) return;

			EconomyContext context = new EconomyContext()
			{
				currencyAmount = amount,
				currencyType = currency
			};

			if (storeItemRef != null)
			{
				context.itemId = storeItemRef.Get_item_id();
				context.itemCategoryId = storeItemRef.Get_category_id();
			}

			string what = string.Empty;
			switch (currency)
			{
				case CountableItem.Type.hc:
					what = "HC_SINK";
					break;
				case CountableItem.Type.sc:
					what = "SC_SINK";
					break;
				case CountableItem.Type.tc:
					what = "TC_SINK";
					break;
				default:
					Assertion.Fail("Unhandled state");
					// For an unhandled currency the assertion fires and the event is still logged,
					// with an empty st2.
					break;
			}

			LogEvent("ECO", what, Calculator.GetPayersString(), reason.ToString(), context.currencyAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
		}

		/// <summary>
		/// Wraps the store item into a context and hands it to the context-based ITEM_SOURCE
		/// overload, which does the ad-GUID lookup.
		/// </summary>
		public void ECO__ITEM_SOURCE(StoreItemRef storeItemRef)
		{
			EconomyContext context = new EconomyContext()
			{
				itemRef = storeItemRef,
				itemId = storeItemRef.Get_item_id(),
				itemCategoryId = storeItemRef.Get_category_id(),
				itemAmount = storeItemRef.Get_amount()
			};
			ECO__ITEM_SOURCE(context);
		}

		/// <summary>
		/// Does nothing unless the crafted item is an inventory drone. Each ingredient is logged as
		/// spent first, then the crafted item as received, all with sourceName "craft".
		/// </summary>
		public void ECO__CRAFT_DRONE(StoreItemRef storeItem)
		{
			if (!(Env.play.reference.Get<EntityRef>(storeItem.item_id) is InventoryDroneRef)) return;

			foreach (var ingredient in storeItem.craftRecipe.ingredients)
			{
				// Find returns null when no store item matches the ingredient; the category then
				// falls back to an empty string.
				var itemRef = Env.play.reference.GetAll<StoreItemRef>().Find(p => p.item_id == ingredient.craftPartId);
				var context = new EconomyContext
				{
					itemRef = itemRef,
					itemId = ingredient.craftPartId,
					itemAmount = ingredient.amount,
					itemCategoryId = itemRef != null ? itemRef.category_id : string.Empty,
					sourceName = "craft"
				};

				ECO__ITEM_SINK(context);
			}

			var itemContext = new EconomyContext
			{
				itemRef = storeItem,
				itemId = storeItem.item_id,
				itemAmount = storeItem.amount,
				itemCategoryId = storeItem.category_id,
				sourceName = "craft"
			};
			ECO__ITEM_SOURCE(itemContext);
		}

		/// <summary>
		/// The logged amount is the drone's current count in the inventory, not a single unit.
		/// </summary>
		public void ECO__EQUIP_DRONE(InventoryDroneRef drone)
		{
			var inventoryDroneStoreRef = Env.play.reference.GetAll<StoreItemRef>().Find(d => d.item_id == drone.id);
			var categoryId = inventoryDroneStoreRef.category_id;
			var amount = Env.play.rules.gameState.Inventory.GetCountableItemCount(drone.id);

			EconomyContext context = new EconomyContext()
			{
				itemId = drone.id,
				itemAmount = amount,
				itemCategoryId = categoryId
			};
			LogEvent("ECO", "ITEM_USED", string.Empty, drone.id, context.itemAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(null, context, EconomyTransaction.UseItem));
		}

		/// <summary>
		/// The currency source's text becomes the event name, for example "VIDEOADS" for a video
		/// reward.
		/// </summary>
		public void ECO__HC_ACQUIRED(EconomyContext context, Calculator.ADContext adContext)
		{
			LogEvent("ECO", "HC_SOURCE", string.Empty, context.currencySource.ToString(), context.currencyAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveCurrency));
		}

		public void ECO__HC_SINK(EconomyContext context)
		{
			string item_name = Calculator.GetItemName(context);
			LogEvent("ECO", "HC_SINK", Calculator.GetPayersString(), !string.IsNullOrEmpty(item_name) ? item_name : "HC_SINK", context.currencyAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
		}

		/// <summary>
		/// Unlike hard currency, soft currency always uses the fixed name "SC_SOURCE" whatever its
		/// source.
		/// </summary>
		public void ECO__SC_ACQUIRED(EconomyContext context, Calculator.ADContext adContext)
		{
			LogEvent("ECO", "SC_SOURCE", string.Empty, "SC_SOURCE", context.currencyAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveCurrency));
		}

		public void ECO__SC_SINK(EconomyContext context)
		{
			string item_name = Calculator.GetItemName(context);
			LogEvent("ECO", "SC_SINK", Calculator.GetPayersString(), !string.IsNullOrEmpty(item_name) ? item_name : "SC_SINK", context.currencyAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
		}

		/// <summary>
		/// Only the two steal sources keep their own name; every other source is logged as
		/// "TC_SOURCE".
		/// </summary>
		public void ECO__TC_ACQUIRED(EconomyContext context, Calculator.ADContext adContext)
		{
			LogEvent("ECO", "TC_SOURCE", string.Empty, context.currencySource != CurrencySource.STEAL_VAULT && context.currencySource != CurrencySource.STEAL_SUPPLY ? "TC_SOURCE" : context.currencySource.ToString(), context.currencyAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveCurrency));
		}

		public void ECO__TC_SINK(EconomyContext context)
		{
			string item_name = Calculator.GetItemName(context);
			LogEvent("ECO", "TC_SINK", Calculator.GetPayersString(), !string.IsNullOrEmpty(item_name) ? item_name : "TC_SINK", context.currencyAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendCurrency));
		}

		/// <summary>
		/// The GUID is read by the store item's id but cleared by that id or, with no item ref, by
		/// itemId. When a GUID was found, sourceName is overwritten with "VIDEOADS", even when a
		/// caller such as ECO__CRAFT_DRONE had set "craft".
		/// </summary>
		public void ECO__ITEM_SOURCE(EconomyContext context)
		{
			Calculator.ADContext adContext = new Calculator.ADContext
			{
				ad_guid = context.itemRef != null ? Calculator.GetCVAOfferGUID(context.itemRef.id) : string.Empty
			};
			Calculator.SetCVAOfferGUID(context.itemRef != null ? context.itemRef.id : context.itemId, string.Empty);

			if (!string.IsNullOrEmpty(adContext.ad_guid))
			{
				context.sourceName = "VIDEOADS";
			}

			string item_name = Calculator.GetItemName(context);
			LogEvent("ECO", "ITEM_SOURCE", string.Empty, !string.IsNullOrEmpty(item_name) ? item_name : context.itemId, context.itemAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(adContext, context, EconomyTransaction.ReceiveItem));
		}

		/// <summary>
		/// Falls back to the raw item id as the event name when Calculator gives no item name.
		/// </summary>
		public void ECO__ITEM_SINK(EconomyContext context)
		{
			string item_name = Calculator.GetItemName(context);
			LogEvent("ECO", "ITEM_SINK", string.Empty, !string.IsNullOrEmpty(item_name) ? item_name : context.itemId, context.itemAmount, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(null, context, EconomyTransaction.SpendItem));
		}

		/// <summary>
		/// For non-store refs the category comes from refClass with any trailing run of the
		/// characters R, e and f removed, so "WeaponRef" becomes "Weapon".
		/// </summary>
		public void ECO__ITEM_RECOMMENDED(EntityRef itemRef)
		{
			string item_id = string.Empty;
			string category_id = string.Empty;

			if (itemRef is StoreItemRef)
			{
				item_id = (itemRef as StoreItemRef).Get_item_id();
				category_id = (itemRef as StoreItemRef).Get_category_id();
			}
			else
			{
				item_id = itemRef.id;
				category_id = itemRef.refClass.TrimEnd("Ref".ToCharArray());
			}

			EconomyContext context = new EconomyContext()
			{
				itemId = item_id,
				itemCategoryId = category_id,
			};
			LogEvent("ECO", "ITEM_RECOMMENDED", string.Empty, !string.IsNullOrEmpty(item_id) ? item_id : "ITEM_RECOMMENDED", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(null, context, EconomyTransaction.ReceiveItem));
		}

		/// <summary>
		/// Logged with no value; the item id doubles as the event name unless it is empty.
		/// </summary>
		public void ECO__ITEM_RECOMMENDED_CLICKED(StoreItemRef storeItemRef)
		{
			EconomyContext context = new EconomyContext()
			{
				itemId = storeItemRef.Get_item_id(),
				itemCategoryId = storeItemRef.Get_category_id(),
			};
			LogEvent("ECO", "ITEM_RECOMMENDED_CLICKED", string.Empty, !string.IsNullOrEmpty(context.itemId) ? context.itemId : "ITEM_RECOMMENDED_CLICKED", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForEconomyEvents(null, context, EconomyTransaction.ReceiveItem));
		}

		/// <summary>
		/// Base defense data is requested in full form only when an item in category "b_u" is
		/// received. The ad GUID is written with the indexer, so unlike Merge it replaces any value
		/// already in the payload.
		/// </summary>
		private Dictionary<string, string> MergeDataForEconomyEvents(Calculator.ADContext? adContext, EconomyContext context, EconomyTransaction transaction)
		{
			Dictionary<string, string> result = GameAnalytics.MergeWithDefault(false, Data.GetEconomyData(context, transaction, true), Data.GetBaseDefenseData(transaction == EconomyTransaction.ReceiveItem && context.itemCategoryId == "b_u"), Data.GetCustomPlayerData(false), Data.GetCustomWeaponData(false), Data.GetPvPData(false), Data.GetWeaponUpgradesData(), Data.GetNavigationData(), deepLinking.GetData());

			if (adContext != null)
			{
				if (!string.IsNullOrEmpty(adContext.Value.ad_guid))
				{
					result["ad_guid"] = adContext.Value.ad_guid;
				}
			}

			// For a conversion, the acquired amount is added onto the stored balance. For example,
			// with hc acquired, "sc"="100" and an amount of 5, the entry becomes "105". int.Parse
			// throws if the stored text is not an integer.
			if (context.currencySource == CurrencySource.CONVERSION)
			{
				if (context.currencyType == CountableItem.Type.hc && result.ContainsKey("sc"))
				{
					result["sc"] = (int.Parse(result["sc"]) + context.currencyAmount).ToString();
				}
				else if (context.currencyType == CountableItem.Type.tc && result.ContainsKey("thirdc"))
				{
					result["thirdc"] = (int.Parse(result["thirdc"]) + context.currencyAmount).ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Logs a navigation event to "gameplay" before the mission start, so the start event
		/// carries the updated screen.
		/// </summary>
		public void PROG__MISSION_STARTED()
		{
			NAV__NAVIGATION("gameplay");
			Calculator.OnGameplayStarted();
			LogEvent("PROG", "MISSION_STARTED", string.Empty, "MISSION_STARTED", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForProgressionEvents(false));
		}

		/// <summary>
		/// opponentVP is not read; PvP progression events use the fixed level 200 in place of a
		/// mission level.
		/// </summary>
		public void PROG__MISSION_STARTED__PVP(int opponentVP)
		{
			NAV__NAVIGATION("gameplay");
			Calculator.OnPVPStarted();
			Calculator.OnGameplayStarted();
			LogEvent("PROG", "MISSION_STARTED", "PVP", "MISSION_STARTED", null, 200, MergePVPDataForProgressionEvents(false));
		}

		/// <summary>
		/// The navigation event back to "menu" is logged first. On a loss, the fail reason is used
		/// as both st3 and the event name.
		/// </summary>
		public void PROG__MISSION_ENDED(bool win, bool pvp)
		{
			string item_id = pvp ? "PVP" : string.Empty;
			NAV__NAVIGATION("menu");
			if (win)
			{
				LogEvent("PROG", "MISSION_COMPLETED", item_id, "MISSION_COMPLETED", null, pvp ? 200 : Calculator.GetLastPlayedMissionLevel(), pvp ? MergePVPDataForProgressionEvents(true) : MergeDataForProgressionEvents(true));
			}
			else
			{
				LogEvent("PROG", "MISSION_FAILED", Calculator.FailReason(), Calculator.FailReason(), null, pvp ? 200 : Calculator.GetLastPlayedMissionLevel(), pvp ? MergePVPDataForProgressionEvents(true) : MergeDataForProgressionEvents(true));
			}
		}

		/// <summary>
		/// The level sent is the new player level, not the last mission level.
		/// </summary>
		public void PROG__LEVEL_UP(int newLevel)
		{
			LogEvent("PROG", "LEVEL_UP", "PLAYER", "LEVEL_UP", null, newLevel, MergeFullDataForProgressionEvents(false));
		}

		public void PROG__MATCH_MAKING(bool revenge)
		{
			// The revenge flag is stored before logging so the PvP data built next can include it.
			Calculator.SetRevenge(revenge);
			LogEvent("PROG", "MATCH_MAKING", string.Empty, "MATCH_MAKING", null, Calculator.GetLastPlayedMissionLevel(), MergeFullPVPDataForProgressionEvents(false));
		}

		/// <summary>
		/// The reason text goes into st3 and the event name is empty.
		/// </summary>
		public void PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason reason)
		{
			LogEvent("PROG", "MATCH_MAKING_FAIL", reason.ToString(), string.Empty, null, Calculator.GetLastPlayedMissionLevel(), MergeFullPVPDataForProgressionEvents(false));
		}

		/// <summary>
		/// Progression payloads merge with the full default data (true), unlike the economy and IAP
		/// payloads.
		/// </summary>
		private Dictionary<string, string> MergeDataForProgressionEvents(bool full_cpst)
		{
			return GameAnalytics.MergeWithDefault(true, Data.GetCustomPlayerData(full_cpst), Data.GetCustomWeaponData(true), Data.GetPvPData(false), Data.GetNavigationData(), deepLinking.GetData());
		}

		private Dictionary<string, string> MergeFullDataForProgressionEvents(bool full_cpst)
		{
			return GameAnalytics.MergeWithDefault(true, Data.GetCustomPlayerData(full_cpst), Data.GetCustomWeaponData(true), Data.GetPvPData(false), Data.GetNavigationData(), deepLinking.GetData());
		}

		private Dictionary<string, string> MergePVPDataForProgressionEvents(bool full_cpst)
		{
			// Same as the non-PvP version but with full PvP data and weapon upgrade data added.
			return GameAnalytics.MergeWithDefault(true, Data.GetCustomPlayerData(full_cpst), Data.GetCustomWeaponData(true), Data.GetPvPData(true), Data.GetWeaponUpgradesData(), Data.GetNavigationData(), deepLinking.GetData());
		}

		private Dictionary<string, string> MergeFullPVPDataForProgressionEvents(bool full_cpst)
		{
			// full_cpst controls only the base defense data here; custom player data is always
			// requested in full.
			return GameAnalytics.MergeWithDefault(true, Data.GetBaseDefenseData(full_cpst), Data.GetCustomPlayerData(true), Data.GetCustomWeaponData(true), Data.GetPvPData(true), Data.GetWeaponUpgradesData(), Data.GetNavigationData(), deepLinking.GetData());
		}

		/// <summary>
		/// The reward inherits the box's sink GUID, so the reward can be traced to the purchase
		/// that paid for the box.
		/// </summary>
		public void CUSTOM__DROP_CONTENT(string box_item_id, string reward_item_id)
		{
			Calculator.SetSINK_GUID(reward_item_id, Calculator.GetSINK_GUID(box_item_id));
			Calculator.SetMBox(box_item_id, reward_item_id);
			LogEvent("CUSTOM", "DROP_CONTENT", "CONTENT_TYPE", box_item_id, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForCustomEvents());
		}

		public void CUSTOM__MBOX_CONTENT(string box_item_id)
		{
			// Only the first item listed in the box is recorded; First() throws when the box has
			// no items.
			MysteryBoxRef mbr = Env.play.reference.Get<MysteryBoxRef>(box_item_id);
			StoreItemRef sir = Env.play.reference.Get<StoreItemRef>(mbr.items.First().storeItemId);
			Calculator.SetMBox(box_item_id, sir.id);
			LogEvent("CUSTOM", "MBOX_CONTENT", "MBOX_TYPE", box_item_id, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForCustomEvents());
		}

		private Dictionary<string, string> MergeDataForCustomEvents()
		{
			return GameAnalytics.MergeWithDefault(false, Data.GetMBData(), Data.GetBaseDefenseData(false), Data.GetCustomPlayerData(false), Data.GetCustomWeaponData(false), Data.GetPvPData(false), Data.GetWeaponUpgradesData(), Data.GetNavigationData(), deepLinking.GetData());
		}

		/// <summary>
		/// Sends the default data alone, with no other merged sections.
		/// </summary>
		public void APP__TDB()
		{
			LogEvent("APP", "TDB", "TDB", "TDB", null, Calculator.GetLastPlayedMissionLevel(), Data.GetDefaultData(false));
		}

		/// <summary>
		/// Skipped while Env.play.rules is null, since the player data below is read from the game
		/// state.
		/// </summary>
		public void APP__GAME_PLAYER_INFO()
		{
			if (Env.play.rules != null)
			{
				LogEvent("APP", "GAME_PLAYER_INFO", string.Empty, "GAME_PLAYER_INFO", null, Calculator.GetLastPlayedMissionLevel(), GameAnalytics.MergeWithDefault(false, Data.GetBaseDefenseData(false), Data.GetCustomPlayerData(false), Data.GetCustomWeaponData(false), Data.GetPvPData(false), Data.GetNavigationData(), deepLinking.GetData()));
			}
		}

		/// <summary>
		/// Maintenance and network-error events carry an empty payload and no level.
		/// </summary>
		public void APP__MAINTENANCE()
		{
			LogEvent("APP", "MAINTENANCE", string.Empty, string.Empty, null, null, new Dictionary<string, string>());
		}

		public void APP__NETWORK_ERROR(string errorCode)
		{
			LogEvent("APP", "NETWORK_ERROR", string.Empty, errorCode, null, null, new Dictionary<string, string>());
		}

		/// <summary>
		/// Starts a video-ad cycle: the offer and a new GUID are kept so the display, click and
		/// end-of-video calls that follow share them.
		/// </summary>
		public void AD__AD_WINDOW(CVAOfferRef offer)
		{
			_currentCVAOffer = offer;

			_videoAdsGUID = Calculator.GetRandomGUID();
			Calculator.ADContext context = new Calculator.ADContext
			{
				ad_type = offer != null ? GetCVAType(offer) : string.Empty,
				campaign_id = offer != null ? AD_Partners.ADCOLONY.ToString() :  string.Empty,
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty,
				ad_guid = _videoAdsGUID
			};
			LogEvent("AD", "AD_WINDOW", "VIDEO", context.ad_type, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

		/// <summary>
		/// Drops the pending offer and GUID without logging anything.
		/// </summary>
		public void Clear_CVA_AD()
		{
			_videoAdsGUID = string.Empty;
			_currentCVAOffer = null;
		}

		/// <summary>
		/// Clears any pending offer so a later AD_DISPLAY or RegisterEndWatchingVideo treats this
		/// as a partner video, not an offer video.
		/// </summary>
		public void AD__AD_CLICKED(AD_Partners partner, string adType)
		{
			_currentCVAOffer = null;
			_videoAdsGUID = Calculator.GetRandomGUID();
			Calculator.ADContext context = new Calculator.ADContext
			{
				ad_type = adType,
				campaign_id = partner.ToString(),
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty,
				ad_guid = _videoAdsGUID
			};
			LogEvent("AD", "AD_CLICKED", "VIDEO", "AD_CLICKED", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

		/// <summary>
		/// Must follow AD__AD_WINDOW in the same cycle, since it reads the offer and GUID stored
		/// there.
		/// </summary>
		public void AD__AD_CLICKED()
		{
			Assertion.Check(_currentCVAOffer != null, "You try call game analytic event AD_CLICKED for cva from wrong place. First must be called AD_WINDOW event");
			Calculator.ADContext context = new Calculator.ADContext
			{
				ad_type = GetCVAType(_currentCVAOffer),
				campaign_id = AD_Partners.ADCOLONY.ToString(),
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty,
				ad_guid = _videoAdsGUID
			};
			LogEvent("AD", "AD_CLICKED", "VIDEO", "AD_CLICKED", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

		public void AD__AD_DISPLAY(AD_Partners partner, string adType)
		{
			string type = adType;
			
			// A pending offer's derived type replaces the type given by the caller.
			if (_currentCVAOffer != null)
			{
				type = GetCVAType(_currentCVAOffer);
			}

			Calculator.ADContext context = new Calculator.ADContext
			{
				ad_type = type,
				campaign_id = partner.ToString(),
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty,
				ad_guid = _videoAdsGUID
			};

			LogEvent("AD", "AD_DISPLAY", "VIDEO", type, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

		/// <summary>
		/// For an offer video, the GUID is stored under the offer's type, where
		/// AD__AD_CONVERSION(CVAOfferRef) reads it. Otherwise it is recorded per partner for
		/// AD__AD_CONVERSION(int). Both fields are then reset, closing the cycle.
		/// </summary>
		public void RegisterEndWatchingVideo(AD_Partners partner)
		{
			if (_currentCVAOffer != null)
			{
				Calculator.SetCVAOfferGUID(GetCVAType(_currentCVAOffer), _videoAdsGUID);
			}
			else
			{
				Calculator.EndWatchVideo(partner, _videoAdsGUID);
			}

			_videoAdsGUID = string.Empty;
			_currentCVAOffer = null;
		}

		/// <summary>
		/// Starts a separate GUID for this ad kind so it cannot clash with the video-ad GUID.
		/// </summary>
		public void AD__AD_DISPLAY_VGP()
		{
			_vgpGUID = Calculator.GetRandomGUID();
			Calculator.ADContext context = new Calculator.ADContext
			{
				ad_type = "PLAYHAVEN",
				campaign_id = "PLAYHAVEN",
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty,
				ad_guid = _vgpGUID
			};
			LogEvent("AD", "AD_DISPLAY", "PLAYHAVEN", "PLAYHAVEN", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

		public void AD__AD_CLICKED_VGP()
		{
			Calculator.ADContext context = new Calculator.ADContext
			{
				ad_type = "PLAYHAVEN",
				campaign_id = "PLAYHAVEN",
				conversion_award = string.Empty,
				conversion_revenue = string.Empty,
				freq_cap = string.Empty,
				ad_guid = _vgpGUID
			};
			// Cleared after the context has captured it, so each display is matched with at most
			// one click.
			_vgpGUID = string.Empty;
			LogEvent("AD", "AD_CLICKED", "PLAYHAVEN", "AD_CLICKED", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

		/// <summary>
		/// Each watched-video entry maps a GUID (key) to a partner name (value). Each entry logs a
		/// conversion and an equal share of the amount as hard currency, using integer division: 10
		/// across 3 entries logs 3 each. Nothing happens when amount is 0 or less, and an empty
		/// list skips the loop.
		/// </summary>
		public void AD__AD_CONVERSION(int amount)
		{
			if (amount > 0)
			{
				Dictionary<string, string> dict = Calculator.GetWatchedVideoPartners();

				foreach (KeyValuePair<string, string> kvp in dict)
				{
					Calculator.ADContext context = new Calculator.ADContext
					{
						ad_type = kvp.Value,
						campaign_id = kvp.Value,
						conversion_award = "HC",
						conversion_revenue = string.Empty,
						freq_cap = string.Empty,
						ad_guid = kvp.Key
					};
					// ECO__CURRENCY_ACQUIRED reads this GUID and clears it, so each share is
					// tagged with its own video's GUID.
					Calculator.SetCVAOfferGUID("hc", kvp.Key);
					Calculator.SetSINK_GUID("hc", string.Empty);
					AD__AD_CONVERSION(kvp.Value, context);
					ECO__CURRENCY_ACQUIRED(amount / dict.Count, CountableItem.Type.hc, CurrencySource.VIDEOADS);
				}

				// Emptied only after every entry is logged.
				Calculator.ClearWatchVideoList();
			}
		}

		/// <summary>
		/// With no offer the type falls back to the ad partner's name. The GUID is read under that
		/// type, matching where RegisterEndWatchingVideo stored it.
		/// </summary>
		public void AD__AD_CONVERSION(CVAOfferRef offer)
		{
			string type = AD_Partners.ADCOLONY.ToString();

			if (offer != null)
			{
				type = GetCVAType(offer);
			}

			Calculator.ADContext context = new Calculator.ADContext
			{
				ad_type = type,
				campaign_id = AD_Partners.ADCOLONY.ToString(),
				conversion_award = "ITEM",
				conversion_revenue = string.Empty,
				freq_cap = string.Empty,
				ad_guid = Calculator.GetCVAOfferGUID(type)
			};

			// The GUID is copied to each currency and store item the reward grants, and their sink
			// GUIDs are cleared, so the acquisition or item-source events that follow are tagged
			// with this video.
			if (offer != null)
			{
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
					foreach (var id in reward.store_item_ids)
					{
						Calculator.SetCVAOfferGUID(id, context.ad_guid);
						Calculator.SetSINK_GUID(id, string.Empty);
					}
				}
			}
			AD__AD_CONVERSION(type, context);
		}

		/// <summary>
		/// Shared tail of the conversion overloads; name becomes the event name.
		/// </summary>
		public void AD__AD_CONVERSION(string name, Calculator.ADContext context)
		{
			LogEvent("AD", "AD_CONVERSION", "VIDEO", name, null, Calculator.GetLastPlayedMissionLevel(), MergeDataForADEvents(context));
		}

		/// <summary>
		/// Checked in priority order: a double-reward event gives "CVA_MissionDoubleReward", with
		/// "_" and the map type appended when a map type is set. Otherwise a map type gives map
		/// type plus mission result with no separator. Otherwise the energy event type is used,
		/// else "CVA_OFFER_NONE".
		/// </summary>
		private string GetCVAType(CVAOfferRef offer)
		{
			string result = "CVA_OFFER_NONE";

			if (offer.eventType == CVAOfferRef.EventType.MissionDoubleReward)
			{
				result = "CVA_MissionDoubleReward";
				if (offer.mapType != CVAOfferRef.MissionMapType.None)
				{
					result += "_" + offer.mapType.ToString();
				}
			}
			else if (offer.mapType != CVAOfferRef.MissionMapType.None)
			{
				result = offer.mapType.ToString() + offer.missionResult.ToString();
			}
			else if (offer.energyEventType != CVAOfferRef.EnergyEventType.None)
			{
				result = offer.energyEventType.ToString();
			}

			return result;
		}

		/// <summary>
		/// pl_ts and ts_event are removed after merging, so ad events never carry them, whatever
		/// the merged sections held.
		/// </summary>
		private Dictionary<string, string> MergeDataForADEvents(Calculator.ADContext context)
		{
			Dictionary<string, string> result = GameAnalytics.MergeWithDefault(false, Data.GetNavigationData(), Data.GetADData(context), deepLinking.GetData());
			result.Remove("pl_ts");
			result.Remove("ts_event");
			return result;
		}

		/// <summary>
		/// The push content is saved first so the push data merged below reflects it.
		/// </summary>
		public void PUSH__PUSH_TRANSMISSION(string idString)
		{
			Calculator.SavePushContent(idString);
			LogEvent("PUSH", "PUSH_TRANSMISSION", string.Empty, "PUSH_TRANSMISSION", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForPUSHEvents());
		}

		public void PUSH__PUSH_DISPLAY()
		{
			LogEvent("PUSH", "PUSH_DISPLAY", string.Empty, "PUSH_DISPLAY", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForPUSHEvents());
		}

		public void PUSH__PUSH_CLICKED()
		{
			LogEvent("PUSH", "PUSH_CLICKED", string.Empty, "PUSH_CLICKED", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForPUSHEvents());
		}

		private Dictionary<string, string> MergeDataForPUSHEvents()
		{
			Dictionary<string, string> result = GameAnalytics.MergeWithDefault(false, Data.GetNavigationData(), Data.GetPUSHData(), deepLinking.GetData());
			result.Remove("pl_ts");
			result.Remove("ts_event");
			return result;
		}

		public void SOC_FB_LOGIN(string id)
		{
			LogEvent("SOC", "LOGIN", string.Empty, "LOGIN", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForSOCEvents(id, string.Empty));
		}

		public void SOC_FB_LOGOUT(string id)
		{
			LogEvent("SOC", "LOGOUT", string.Empty, "LOGOUT", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForSOCEvents(id, string.Empty));
		}

		/// <summary>
		/// The invited ids are joined with commas into a single value.
		/// </summary>
		public void SOC_FB_INVITE_SEND(string id, List<string> ids)
		{
			string invitedIDs = string.Join(",", ids.ToArray());
			LogEvent("SOC", "INVITE_SEND", string.Empty, "INVITE_SEND", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForSOCEvents(id, invitedIDs));
		}

		/// <summary>
		/// Dictionary.Add throws if the merged data already has socid1 or socid2, so these keys
		/// must not come from the merged sections.
		/// </summary>
		private Dictionary<string, string> MergeDataForSOCEvents(string id, string ids)
		{
			Dictionary<string, string> result = GameAnalytics.MergeWithDefault(false, Data.GetNavigationData(), deepLinking.GetData());
			result.Add("socid1", id);
			result.Add("socid2", ids);
			result.Remove("pl_ts");
			result.Remove("ts_event");
			return result;
		}

		/// <summary>
		/// st2 and st3 are null here. pl_ts holds the player's VIP level only while a VIP event is
		/// current; a null level prints as an empty string.
		/// </summary>
		public void BUNDLES_START(string url)
		{
			Dictionary<string, string> dict = Data.GetNavigationData();
			dict.Add("url", url);
			VIPEventRef currentVIP = PlayRulesVIPEvent.GetCurrentVIPEvent(Env.play.rules);
			dict.Add("ts_event", currentVIP != null ? currentVIP.id : string.Empty);
			int? vipLevelForPlayer = Env.play.GetCurrentVIPLevel();
			dict.Add("pl_ts", currentVIP != null ? vipLevelForPlayer.ToString() : string.Empty);
			LogEvent("DCP", null, null, "BUNDLES_START", null, null, dict);
		}

		/// <summary>
		/// Only bundles that were just cached count toward the size, which is converted to whole
		/// kilobytes: 1536 bytes gives 1. The level field carries elapsed seconds capped at 255, so
		/// 300 seconds is sent as 255.
		/// </summary>
		public void BUNDLES_END(System.DateTime startTime, Zenmetor.AssetBundles.IndexInfo indexInfo)
		{
			string res = (indexInfo.state == Zenmetor.AssetBundles.IndexInfo.State.Succeeded) ? "success" : "fail";

			double secondElapsed = Calculator.GetSpentSeconds(startTime);
			int seconds = Calculator.Round(secondElapsed);
			string timeInterval = Calculator.GetTimeInterval(secondElapsed);

			long size = 0;
			if (indexInfo.assetBundleInfo != null)
			{
				foreach (var info in indexInfo.assetBundleInfo)
				{
					if (info.downloadInfo.cacheStatus == Zenmetor.AssetBundles.DownloadManager.Info.CacheStatus.JustCached)
					{
						size += info.Size;
					}
				}
			}
			long sizeInKb = size / 1024;
			
			string network = Calculator.GetNetworkType();

			Dictionary<string, string> dict = Data.GetNavigationData();
			dict.Add("source", indexInfo.source.ToString());
			dict.Add("loaded_tag", indexInfo.BuildTag ?? "none");
			dict.Add("cached_hash", indexInfo.PreviouslyCachedContentHash ?? "none");
			dict.Add("loaded_hash", indexInfo.ContentHash ?? "none");
			
			dict.Add("time_bracket", timeInterval);
			dict.Add("download_size_kbytes", sizeInKb.ToString());
			VIPEventRef currentVIP = Zenmetor.ContractKiller3.Game.Server.PlayRulesVIPEvent.GetCurrentVIPEvent(Env.play.rules);
			dict.Add("ts_event", currentVIP != null ? currentVIP.id : string.Empty);
			int? vipLevelForPlayer = Env.play.GetCurrentVIPLevel();
			dict.Add("pl_ts", currentVIP != null ? vipLevelForPlayer.ToString() : string.Empty);
			LogEvent("DCP", "BUNDLES_END", res, network, null, seconds < 255 ? seconds : 255, dict);
		}

		/// <summary>
		/// Merges the given dictionary ahead of player and navigation data; with first-wins
		/// merging, defaults still override its keys.
		/// </summary>
		private Dictionary<string, string> MergeDataForBD(Dictionary<string, string> strings)
		{
			return GameAnalytics.MergeWithDefault(false, strings, Data.GetCustomPlayerData(false), Data.GetNavigationData(), deepLinking.GetData());
		}

		/// <summary>
		/// Navigation is updated before logging so the event's navigation data already shows the
		/// new screen.
		/// </summary>
		public void NAV__NAVIGATION(string screenTo)
		{
			Calculator.SetNavigation(screenTo);
			LogEvent("NAV", "NAVIGATION", string.Empty, "NAVIGATION", null, Calculator.GetLastPlayedMissionLevel(), MergeDataForNavigationEvents());
		}

		private Dictionary<string, string> MergeDataForNavigationEvents()
		{
			return GameAnalytics.MergeWithDefault(false, Data.GetNavigationData(), Data.GetBaseDefenseData(false), Data.GetCustomPlayerData(false), Data.GetCustomWeaponData(false), Data.GetPvPData(false), Data.GetWeaponUpgradesData(), deepLinking.GetData());
		}

		/// <summary>
		/// Snapshot of one LogEvent call, queued while the senders do not yet exist; the data
		/// dictionary is kept by reference.
		/// </summary>
		private class EventData
		{
			public string st1, st2, st3, name;
			public int? value;
			public int? level;
			public Dictionary<string, string> data;
			public bool tutorial = false;

			public EventData(string nst1, string nst2, string nst3, string n, int? v, int? l, Dictionary<string, string> d, bool t)
			{
				st1 = nst1;
				st2 = nst2;
				st3 = nst3;
				name = n;
				value = v;
				level = l;
				data = d;
				tutorial = t;
			}
		}

		/// <summary>
		/// Named logger for regular analytics lines written by LogEvent and TrackRevenue.
		/// </summary>
		public class LoggerGameAnalytic : LoggerSingleton<LoggerGameAnalytic> {
			        public LoggerGameAnalytic() {
			                SetLoggerName("GlobalLogger.GameAnalytic");
			        }
			}
		/// <summary>
		/// Separate named logger so tutorial events can be filtered from regular ones.
		/// </summary>
		public class LoggerGameAnalyticTutorial : LoggerSingleton<LoggerGameAnalyticTutorial> {
			        public LoggerGameAnalyticTutorial() {
			                SetLoggerName("GlobalLogger.GameAnalytic.Tutorial");
			        }
			}
		public TutorialAnalytics tutorial = new TutorialAnalytics();
		/// <summary>
		/// Its data is appended to nearly every payload built in this class.
		/// </summary>
		public DeepLinkingAnalytics deepLinking = new DeepLinkingAnalytics();
		
		/// <summary>
		/// Initialized with the object, so events logged before UpdateAnalyticState can be queued.
		/// </summary>
		private List<EventData> _cachedEvents = new List<EventData>();
		/// <summary>
		/// Set by AD__AD_WINDOW and cleared by AD__AD_CLICKED with a partner, Clear_CVA_AD and
		/// RegisterEndWatchingVideo; non-null means an offer video is in progress.
		/// </summary>
		private Zenmetor.ContractKiller3.Model.CVAOfferRef _currentCVAOffer = null;

		#region VGP GUID

		/// <summary>
		/// Holds the GUID between AD__AD_DISPLAY_VGP and AD__AD_CLICKED_VGP; empty when no display
		/// is pending.
		/// </summary>
		private string _vgpGUID = string.Empty;

		#endregion

		#region Video Ads GUID

		/// <summary>
		/// Shared by the display, click and end-of-video calls of one video cycle; reset by
		/// RegisterEndWatchingVideo and Clear_CVA_AD.
		/// </summary>
		private string _videoAdsGUID = string.Empty;

		#endregion
	}
}
