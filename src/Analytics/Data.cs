/*
 * Builds the string-to-string parameter sets attached to analytics events, one method per topic,
 * from the live game state and the values Calculator has recorded. Methods that read game state
 * skip those keys while Calculator.State is null, but Calculator's own counters are added
 * regardless. The full flag adds the more detailed keys. Each method fills a new dictionary with
 * Add, which throws on a repeated key, so every key name must be unique within its method.
 */
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

public static class Data
{
	static PlayRules Rules
	{
		// A non-null State already implies that Env.play and its rules exist, so the rules are
		// returned without further checks.
		get { return Calculator.State != null ? Env.play.rules : null; }
	}

	public static Dictionary<string, string> GetDefaultData(bool full)
	{
		var data = new Dictionary<string, string>();
		var rules = Rules;
		if (rules != null)
		{
			var state = rules.gameState;
			data.Add("pl_level", rules.GetPlayerLevel().ToString());
			data.Add("xp", state.PlayerData.Experience.ToString());
			data.Add("hc", state.Inventory.HardCurrency.ToString());
			data.Add("sc", state.Inventory.SoftCurrency.ToString());
			data.Add("thirdc", state.Inventory.ThirdCurrency.ToString());
			data.Add("energy", state.PlayerData.EnergyBars.ToString());
			data.Add("iaps", state.PlayerData.IAPsPurchased.ToString());
			// The invariant culture keeps the decimal separator a point whatever the device
			// locale.
			data.Add("money_spent", state.PlayerData.RealMoneySpent.ToString(System.Globalization.CultureInfo.InvariantCulture));
			VIPEventRef vip = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			data.Add("ts_event", vip != null ? vip.id : string.Empty);
			// The VIP level is looked up only while a VIP event is current; otherwise both VIP
			// keys are empty.
			data.Add("pl_ts", vip != null ? Env.play.GetCurrentVIPLevel().ToString() : string.Empty);
		}
		data.Add("time_in_game", Calculator.TimeInGame().ToString());
		data.Add("network", Calculator.GetNetworkType());
		if (full)
		{
			data.Add("mission_id", Calculator.GetLastPlayedMissionID());
			data.Add("mission_type", Calculator.GetLastPlayedMissionType());
			data.Add("mission_tier", Calculator.GetLastPlayedMissionTier());
			data.Add("mission_level", Calculator.GetLastPlayedMissionLevel().ToString());
		}
		return data;
	}

	public static Dictionary<string, string> GetNavigationData()
	{
		return new Dictionary<string, string>
		{
			{ "nav_from", Calculator.navOrigin },
			{ "nav_to", Calculator.navCurrent },
		};
	}

	public static Dictionary<string, string> GetCustomPlayerData(bool full)
	{
		var data = new Dictionary<string, string>();
		data.Add("payer", Calculator.GetPayersString());
		var state = Calculator.State;
		if (state != null)
		{
			ArmorData armor = state.Inventory.GetEquippedArmor();
			data.Add("armor", armor != null ? armor.Id : string.Empty);
			data.Add("armor_damage", armor != null ? armor.SufferedDamage.ToString(System.Globalization.CultureInfo.InvariantCulture) : "0");
			data.Add("drone", state.Inventory.GetEquippedDroneId() ?? string.Empty);
			data.Add("wins", state.PlayerData.Wins.ToString());
			data.Add("loses", state.PlayerData.Loses.ToString());
		}
		foreach (var pair in Calculator.spent)
		{
			// One key per currency spent this session, named from the currency type's name plus
			// _spent. Currencies not spent this session get no key.
			data.Add(pair.Key + "_spent", pair.Value.ToString());
		}
		data.Add("last_bought", Calculator.lastBoughtItem);
		data.Add("session_missions", Calculator.missionsStarted.ToString());
		if (full)
		{
			// Without a started mission, missionStart still holds its default value, so 0 is
			// reported instead of a time measured from it.
			data.Add("mission_seconds", Calculator.missionsStarted > 0 ? Calculator.Round(Calculator.GetSpentSeconds(Calculator.missionStart)).ToString() : "0");
			data.Add("rooms", Calculator.roomsFinished.ToString());
			data.Add("health", Calculator.playerHealth.ToString());
			// Rounded half to even by Calculator.Round, so 12.5 damage is reported as 12.
			data.Add("damage_received", Calculator.Round(Calculator.damageReceived).ToString());
			data.Add("last_enemy", Calculator.lastDamageEnemy);
			data.Add("armor_hits", Calculator.armorHits.ToString());
			data.Add("objective", Calculator.FailReason());
			foreach (var pair in Calculator.consumed)
			{
				// One key per consumable type used in the mission, named used_ plus the type's
				// name.
				data.Add("used_" + pair.Key, pair.Value.ToString());
			}
		}
		return data;
	}

	public static Dictionary<string, string> GetCustomWeaponData(bool full)
	{
		var data = new Dictionary<string, string>();
		var rules = Rules;
		if (rules != null)
		{
			// The ids are materialised once, so the lists below share one order: the nth power and
			// the nth upgrade count belong to the nth weapon id.
			var weapons = rules.gameState.Inventory.GetEquippedWeaponIds().ToList();
			data.Add("weapons", string.Join(",", weapons.ToArray()));
			if (full)
			{
				// A weapon whose reference is not an IPowerRef is passed to GetPower as null.
				data.Add("weapons_power", string.Join(",", weapons.Select(id => rules.GetPower(id, rules.reference.Find<EntityRef>(id) as IPowerRef).ToString()).ToArray()));
				data.Add("weapons_upgrades", string.Join(",", weapons.Select(id => rules.GetUpgradesNumber(id).ToString()).ToArray()));
			}
		}
		return data;
	}

	public static Dictionary<string, string> GetPvPData(bool full)
	{
		var data = new Dictionary<string, string>();
		var state = Calculator.State;
		if (state != null)
		{
			data.Add("pvp_rating", state.pvpRating.ToString());
			data.Add("pvp_win_points", state.pvpWinPoints.ToString());
			data.Add("ap", state.AP.ToString());
		}
		data.Add("session_pvp", Calculator.pvpStarted.ToString());
		if (full)
		{
			RewardData reward = Calculator.playerPVPReward;
			data.Add("opp_vp", Calculator.opponentVP.ToString());
			data.Add("revenge", Calculator.revenge.ToString());
			// The reward's own victory points take precedence; playerVPReward is used only when no
			// reward is set.
			data.Add("vp_reward", (reward != null ? reward.VictoryPoints : Calculator.playerVPReward).ToString());
			data.Add("sc_reward", reward != null ? reward.SoftCurrency.ToString() : "0");
			// The three third-currency parts are summed, so 10, 5 and 2 report 17.
			data.Add("tc_reward", reward != null ? (reward.ThirdCurrency + reward.ThirdCurrencyVault + reward.ThirdCurrencySupply).ToString() : "0");
			data.Add("pvp_events", string.Join(",", Calculator.pvpEvents.Keys.ToArray()));
			data.Add("pvp_event_finished", Calculator.finishedPVPEvent);
		}
		return data;
	}

	public static Dictionary<string, string> GetBaseDefenseData(bool full)
	{
		var data = new Dictionary<string, string>();
		var rules = Rules;
		if (rules != null)
		{
			var inventory = rules.gameState.Inventory;
			data.Add("base_tier", RefUtils.GetInitBaseTier(rules.reference, inventory.GetBaseUpgrades()).ToString());
			data.Add("base_unit_set", inventory.GetEquippedBaseUnitSet() ?? string.Empty);
			data.Add("base_room_set", inventory.GetBaseRoomSet() ?? string.Empty);
			if (full)
			{
				data.Add("base_upgrades", string.Join(",", inventory.GetBaseUpgrades().ToArray()));
			}
		}
		// The upgrade counters are reported even without game state.
		data.Add("base_upg_started", Calculator.baseUpgradesStarted.ToString());
		data.Add("base_upg_finished", Calculator.baseUpgradesFinished.ToString());
		data.Add("base_upg_speedup", Calculator.baseUpgradesSpeedUp.ToString());
		data.Add("base_upg_added", Calculator.baseUpgradesAdded.ToString());
		return data;
	}

	public static Dictionary<string, string> GetWeaponUpgradesData()
	{
		var data = new Dictionary<string, string>();
		data.Add("wus_guid", Calculator.wusGUID);
		var state = Calculator.State;
		if (state != null)
		{
			data.Add("weapon_upgrades", state.Inventory.GetWeaponUpgrades().Count.ToString());
		}
		data.Add("weapon_upg_started", Calculator.weaponUpgradesStarted.ToString());
		data.Add("weapon_upg_finished", Calculator.weaponUpgradesFinished.ToString());
		data.Add("weapon_upg_speedup", Calculator.weaponUpgradesSpeedUp.ToString());
		data.Add("speedup_item", Calculator.speedUpItem);
		return data;
	}

	public static Dictionary<string, string> GetADData(Calculator.ADContext context)
	{
		return new Dictionary<string, string>
		{
			{ "ad_guid", context.ad_guid ?? string.Empty },
			{ "ad_type", context.ad_type ?? string.Empty },
			{ "campaign_id", context.campaign_id ?? string.Empty },
			{ "conversion_award", context.conversion_award ?? string.Empty },
			{ "conversion_revenue", context.conversion_revenue ?? string.Empty },
			{ "freq_cap", context.freq_cap ?? string.Empty },
		};
	}

	/// <summary>
	/// With no product set, the id becomes empty, just as IAPPack and IAPCost then give an empty
	/// string and 0.
	/// </summary>
	public static Dictionary<string, string> GetIAPData(IAPContext context, bool full)
	{
		var data = new Dictionary<string, string>();
		data.Add("iap_id", context.iap != null ? context.iap.id : string.Empty);
		data.Add("iap_pack", Calculator.IAPPack(context));
		data.Add("iap_cost", Calculator.IAPCost(context).ToString());
		data.Add("iap_origin", context.origin.ToString());
		if (full)
		{
			data.Add("transaction_id", context.transactionId ?? string.Empty);
			data.Add("failed", context.failed.ToString());
			data.Add("fail_code", context.failCode.ToString());
		}
		return data;
	}

	public static Dictionary<string, string> GetEconomyData(EconomyContext context, EconomyTransaction transaction, bool full)
	{
		var data = new Dictionary<string, string>();
		data.Add("transaction", transaction.ToString());
		data.Add("item_id", context.itemId ?? string.Empty);
		data.Add("item_category", context.itemCategoryId ?? string.Empty);
		data.Add("item_amount", context.itemAmount.ToString());
		data.Add("currency", context.currencyType.ToString());
		data.Add("currency_amount", context.currencyAmount.ToString());
		data.Add("source", context.sourceName ?? string.Empty);
		if (full)
		{
			// Received currency, or an entry without an item id, is matched to the sink GUID
			// stored under the currency type's name; otherwise the item id is the key. Callers of
			// CreateSINK_GUID or SetSINK_GUID must use the same key.
			bool byCurrency = transaction == EconomyTransaction.ReceiveCurrency || string.IsNullOrEmpty(context.itemId);
			data.Add("sink_guid", Calculator.GetSINK_GUID(byCurrency ? context.currencyType.ToString() : context.itemId));
		}
		return data;
	}

	/// <summary>
	/// The box's sink GUID is the one stored under the box id, or empty if none was set.
	/// </summary>
	public static Dictionary<string, string> GetMBData()
	{
		return new Dictionary<string, string>
		{
			{ "mbox_id", Calculator.mboxId },
			{ "mbox_content", Calculator.mboxContent },
			{ "mbox_sink_guid", Calculator.GetSINK_GUID(Calculator.mboxId) },
		};
	}

	public static Dictionary<string, string> GetPUSHData()
	{
		return new Dictionary<string, string> { { "push_content", Calculator.pushContent } };
	}
}
