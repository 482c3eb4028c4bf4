/*
 * Holds the analytics state that game code reports into and that Data reads back when it builds
 * event parameters. Most members are static counters and last-seen values grouped by mission,
 * session, PvP, upgrades and navigation. The On and Set methods write them, and the Get methods
 * read them or derive values from the live game through State. State is null until Env.play and
 * its rules exist. ResetSessionParameters clears only the session group and OnGameplayStarted only
 * the per-mission group, so the other fields keep their values until they are overwritten.
 * Registered mail ids are the only values persisted, through PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	public static class Calculator
	{
		public struct ADContext
		{
			public string ad_guid;
			public string ad_type;
			public string campaign_id;
			public string conversion_award;
			public string conversion_revenue;
			public string freq_cap;
		}

		public enum FindOpponentFailReason
		{
			NO_ENERGY,
			NOT_FOUND,
			NOT_ENOUGH_MONEY,
			RESERVED,
			OFFLINE,
		}

		const string REGISTERED_MAILS_KEY = "analytics_registered_mails";

		/// <summary>
		/// CVA offer and sink GUIDs are keyed by caller-chosen strings. Setting an existing key
		/// replaces its GUID, and a lookup with an unknown or null key yields an empty string.
		/// </summary>
		static readonly Dictionary<string, string> _cvaOfferGUIDs = new Dictionary<string, string>();
		static readonly Dictionary<string, string> _sinkGUIDs = new Dictionary<string, string>();
		/// <summary>
		/// Maps a video's GUID to the partner enum name. EndWatchVideo fills it and only
		/// ClearWatchVideoList empties it.
		/// </summary>
		static readonly Dictionary<string, string> _watchedVideos = new Dictionary<string, string>();
		/// <summary>
		/// Loaded lazily from PlayerPrefs by RegisteredMails and null until first used.
		/// </summary>
		static HashSet<string> _registeredMails;

		// navigation
		internal static string navOrigin = string.Empty;
		/// <summary>
		/// navCurrent is the latest screen passed to SetNavigation and navOrigin is the one before
		/// it; Data reads both directly.
		/// </summary>
		internal static string navCurrent = string.Empty;

		// mission
		internal static DateTime missionStart;
		internal static int roomsFinished;
		internal static int playerHealth;
		internal static float damageReceived;
		internal static string lastDamageEnemy = string.Empty;
		internal static int armorHits;
		internal static ObjectiveResult objectiveResult;
		/// <summary>
		/// Per-mission count of each consumable type used, cleared by OnGameplayStarted. A type
		/// that was never consumed has no entry rather than a zero.
		/// </summary>
		internal static readonly Dictionary<CountableItem.Type, int> consumed = new Dictionary<CountableItem.Type, int>();

		// session
		internal static int missionsStarted;
		internal static int pvpStarted;
		/// <summary>
		/// Session total of currency amounts spent, keyed by currency type and cleared by
		/// ResetSessionParameters.
		/// </summary>
		internal static readonly Dictionary<CountableItem.Type, int> spent = new Dictionary<CountableItem.Type, int>();
		internal static string lastBoughtItem = string.Empty;

		// pvp
		internal static int opponentVP;
		internal static bool revenge;
		internal static int playerVPReward;
		internal static RewardData playerPVPReward;
		/// <summary>
		/// PvP events currently running, keyed by event id. StartPVPEvent with an existing id just
		/// replaces its start time.
		/// </summary>
		internal static readonly Dictionary<string, DateTime> pvpEvents = new Dictionary<string, DateTime>();
		internal static string finishedPVPEvent = string.Empty;

		// upgrades
		internal static string wusGUID = string.Empty;
		internal static int weaponUpgradesStarted, weaponUpgradesFinished, weaponUpgradesSpeedUp;
		internal static int baseUpgradesStarted, baseUpgradesFinished, baseUpgradesSpeedUp, baseUpgradesAdded;
		internal static string speedUpItem = string.Empty;

		// mystery box, push
		internal static string mboxId = string.Empty;
		internal static string mboxContent = string.Empty;
		internal static string pushContent = string.Empty;

		internal static GameState State
		{
			// Both Env.play and its rules are checked, so a caller that reads analytics before
			// gameplay is set up gets null.
			get { return Env.play != null && Env.play.rules != null ? Env.play.rules.gameState : null; }
		}

		static MissionRef LastPlayedMission
		{
			// Resolves the recorded mission id through the reference data. Yields null when there
			// is no game state or no id, which the mission getters below turn into 0 or an empty
			// string.
			get { return State != null && !string.IsNullOrEmpty(State.LastPlayedMissionID) ? Env.play.rules.reference.Find<MissionRef>(State.LastPlayedMissionID) : null; }
		}

		/// <summary>
		/// Clears the session group only; mission, PvP and upgrade values survive across sessions.
		/// </summary>
		public static void ResetSessionParameters()
		{
			missionsStarted = 0;
			pvpStarted = 0;
			spent.Clear();
			lastBoughtItem = string.Empty;
		}

		#region Mission

		public static int GetLastPlayedMissionLevel()
		{
			var mission = LastPlayedMission;
			return mission != null ? mission.mission_level : 0;
		}

		public static string GetLastPlayedMissionID()
		{
			var mission = LastPlayedMission;
			return mission != null ? mission.id : string.Empty;
		}

		public static string GetLastPlayedMissionType()
		{
			var mission = LastPlayedMission;
			return mission != null ? mission.GetMissionTypeCode() : string.Empty;
		}

		public static string GetLastPlayedMissionTier()
		{
			var mission = LastPlayedMission;
			// A null difficulty is also reported as an empty string, so the tier is never null.
			return mission != null ? mission.difficulty ?? string.Empty : string.Empty;
		}

		/// <summary>
		/// Counts the mission for the session and resets every per-mission value except
		/// playerHealth, which keeps its last reported value until SetCurrentPlayerHealth runs
		/// again.
		/// </summary>
		public static void OnGameplayStarted()
		{
			missionsStarted++;
			missionStart = DateTime.UtcNow;
			roomsFinished = 0;
			damageReceived = 0f;
			lastDamageEnemy = string.Empty;
			armorHits = 0;
			objectiveResult = ObjectiveResult.None;
			consumed.Clear();
		}

		public static void PlayerFinishRoom()
		{
			roomsFinished++;
		}

		public static void SetCurrentPlayerHealth(int health)
		{
			playerHealth = health;
		}

		/// <summary>
		/// TryGetValue leaves count at 0 for an unseen type, so the first use stores 1 and each
		/// later use adds one.
		/// </summary>
		public static void OnCountableConsumed(CountableItem.Type type)
		{
			int count;
			consumed.TryGetValue(type, out count);
			consumed[type] = count + 1;
		}

		public static void OnArmorDamaged()
		{
			armorHits++;
		}

		/// <summary>
		/// Damage adds up over the mission, but only the most recent enemy is kept; a null enemy is
		/// stored as empty.
		/// </summary>
		public static void OnPlayerReceivedDamage(string enemy, float damage)
		{
			damageReceived += damage;
			lastDamageEnemy = enemy ?? string.Empty;
		}

		public static void OnObjectiveResult(ObjectiveResult result)
		{
			objectiveResult = result;
		}

		/// <summary>
		/// Returns the enum name of the last objective result, which is None right after
		/// OnGameplayStarted.
		/// </summary>
		public static string FailReason()
		{
			return objectiveResult.ToString();
		}

		#endregion

		#region PvP

		public static void OnPVPStarted()
		{
			pvpStarted++;
		}

		public static void SetOpponentVP(int vp)
		{
			opponentVP = vp;
		}

		public static int GetOpponentRating()
		{
			return opponentVP;
		}

		public static void SetRevenge(bool isRevenge)
		{
			revenge = isRevenge;
		}

		public static void SetPlayerPVP_VPReward(int vp)
		{
			playerVPReward = vp;
		}

		/// <summary>
		/// Passing null also zeroes the victory-point reward, so a caller that clears the reward
		/// must call SetPlayerPVP_VPReward afterwards to keep a value. When a reward is present,
		/// Data reports the reward's own VictoryPoints instead of playerVPReward.
		/// </summary>
		public static void SetPlayerPVPReward(RewardData reward)
		{
			playerPVPReward = reward;
			if (reward == null)
			{
				playerVPReward = 0;
			}
		}

		public static void StartPVPEvent(string eventId, DateTime start)
		{
			pvpEvents[eventId] = start;
		}

		/// <summary>
		/// Removes the event from the running set and records it as finished, even when it was
		/// never started.
		/// </summary>
		public static void FinishPVPEvent(string eventId)
		{
			pvpEvents.Remove(eventId);
			finishedPVPEvent = eventId;
		}

		#endregion

		#region Economy

		public static string GetPayersString()
		{
			return State != null && State.PlayerData.IAPsPurchased > 0 ? "PAYER" : "NON_PAYER";
		}

		/// <summary>
		/// Prefers the explicit item id, then the referenced item's id, else an empty string.
		/// </summary>
		public static string GetItemName(EconomyContext context)
		{
			if (!string.IsNullOrEmpty(context.itemId)) return context.itemId;
			return context.itemRef != null ? context.itemRef.Get_item_id() : string.Empty;
		}

		/// <summary>
		/// Adds the amount to that currency's running total: buys of 50 and 30 in one currency
		/// leave 80. Only the last item bought is remembered.
		/// </summary>
		public static void OnItemBought(StoreItemRef item, CountableItem.Type currency, int amount)
		{
			int total;
			spent.TryGetValue(currency, out total);
			spent[currency] = total + amount;
			lastBoughtItem = item.Get_item_id();
		}

		public static int HardCurrencyBalance()
		{
			return State != null ? State.Inventory.HardCurrency : 0;
		}

		public static int SoftCurrencyBalance()
		{
			return State != null ? State.Inventory.SoftCurrency : 0;
		}

		public static int TimeInGame()
		{
			return Env.playTime != null ? Env.playTime.GetTotalTimeInGame(false) : 0;
		}

		/// <summary>
		/// Converts the default price to hundredths with rounding, so 4.99 becomes 499; no IAP
		/// gives 0.
		/// </summary>
		public static int IAPCost(IAPContext context)
		{
			return context.iap != null ? Mathf.RoundToInt(context.iap.Get_default_price() * 100) : 0;
		}

		public static string IAPPack(IAPContext context)
		{
			return context.iap != null ? context.iap.Get_product_id() : string.Empty;
		}

		public static void SetMBox(string boxId, string contentId)
		{
			mboxId = boxId;
			mboxContent = contentId;
		}

		#endregion

		#region GUIDs

		public static string GetRandomGUID()
		{
			return Guid.NewGuid().ToString();
		}

		public static void SetCVAOfferGUID(string key, string guid)
		{
			_cvaOfferGUIDs[key] = guid;
		}

		public static string GetCVAOfferGUID(string key)
		{
			string guid;
			return key != null && _cvaOfferGUIDs.TryGetValue(key, out guid) ? guid : string.Empty;
		}

		/// <summary>
		/// Makes a fresh GUID for the key and replaces any earlier one, so later GetSINK_GUID calls
		/// with the same key return it.
		/// </summary>
		public static string CreateSINK_GUID(string key)
		{
			string guid = GetRandomGUID();
			SetSINK_GUID(key, guid);
			return guid;
		}

		public static void SetSINK_GUID(string key, string guid)
		{
			_sinkGUIDs[key] = guid;
		}

		public static string GetSINK_GUID(string key)
		{
			string guid;
			return key != null && _sinkGUIDs.TryGetValue(key, out guid) ? guid : string.Empty;
		}

		public static void SetWUS_USGUID()
		{
			wusGUID = GetRandomGUID();
		}

		public static void ClearWUS_USGUID()
		{
			wusGUID = string.Empty;
		}

		#endregion

		#region Video ads

		/// <summary>
		/// A repeat call for the same GUID overwrites the partner name.
		/// </summary>
		public static void EndWatchVideo(Enum partner, string guid)
		{
			_watchedVideos[guid] = partner.ToString();
		}

		public static Dictionary<string, string> GetWatchedVideoPartners()
		{
			// Returns a copy, so the caller can change the result without touching the stored
			// list.
			return new Dictionary<string, string>(_watchedVideos);
		}

		public static void ClearWatchVideoList()
		{
			_watchedVideos.Clear();
		}

		#endregion

		#region Upgrades

		public static void BeginUpgradeWithTimer(bool weapon)
		{
			if (weapon) weaponUpgradesStarted++;
			else baseUpgradesStarted++;
		}

		public static void SetSpeedUpgrade(StoreItemRef item)
		{
			speedUpItem = item.Get_item_id();
		}

		/// <summary>
		/// A finish is counted on every call and a speed-up only when speedUp is true, so speed-ups
		/// are always a subset of finishes.
		/// </summary>
		public static void EndUpgradeWithTimer(bool weapon, bool speedUp)
		{
			if (weapon)
			{
				weaponUpgradesFinished++;
				if (speedUp) weaponUpgradesSpeedUp++;
			}
			else
			{
				baseUpgradesFinished++;
				if (speedUp) baseUpgradesSpeedUp++;
			}
		}

		public static void BaseUpgradeWasAdded()
		{
			baseUpgradesAdded++;
		}

		#endregion

		#region Navigation, mail, push

		/// <summary>
		/// Shifts the current screen into origin before storing the new one: after A then B, origin
		/// is A and current is B.
		/// </summary>
		public static void SetNavigation(string screen)
		{
			navOrigin = navCurrent;
			navCurrent = screen ?? string.Empty;
		}

		public static string GetOriginNavigation()
		{
			return navOrigin;
		}

		public static string CurrentScreen()
		{
			return navCurrent;
		}

		/// <summary>
		/// Reads the comma-joined ids from PlayerPrefs once, dropping empty entries, and keeps the
		/// set in memory afterwards.
		/// </summary>
		static HashSet<string> RegisteredMails
		{
			get
			{
				if (_registeredMails == null)
				{
					string stored = PlayerPrefs.GetString(REGISTERED_MAILS_KEY, string.Empty);
					_registeredMails = new HashSet<string>(stored.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
				}
				return _registeredMails;
			}
		}

		public static bool IsKontagentAlreadyRegisterMail(string mailId)
		{
			return RegisteredMails.Contains(mailId);
		}

		/// <summary>
		/// HashSet.Add returns false for a known id, so PlayerPrefs is rewritten and saved only
		/// when the set actually grows.
		/// </summary>
		public static void RegisterMail(string mailId)
		{
			if (RegisteredMails.Add(mailId))
			{
				PlayerPrefs.SetString(REGISTERED_MAILS_KEY, string.Join(",", RegisteredMails.ToArray()));
				PlayerPrefs.Save();
			}
		}

		public static void SavePushContent(string content)
		{
			pushContent = content ?? string.Empty;
		}

		#endregion

		#region Time & network

		/// <summary>
		/// Measures against local time only when the start is of Local kind. Utc and Unspecified
		/// starts are measured against UtcNow, which matches missionStart, since that is set from
		/// UtcNow.
		/// </summary>
		public static double GetSpentSeconds(DateTime startTime)
		{
			return ((startTime.Kind == DateTimeKind.Local ? DateTime.Now : DateTime.UtcNow) - startTime).TotalSeconds;
		}

		/// <summary>
		/// Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		public static int Round(double value)
		{
			return (int)Math.Round(value);
		}

		/// <summary>
		/// Puts the seconds into the first range whose upper bound exceeds them: 7 gives 5-10, 3
		/// gives 0-5, and 300 or more gives 300+. Negative values fall into 0-5.
		/// </summary>
		public static string GetTimeInterval(double seconds)
		{
			int[] bounds = { 5, 10, 30, 60, 120, 300 };
			int lower = 0;
			foreach (int bound in bounds)
			{
				if (seconds < bound) return lower + "-" + bound;
				lower = bound;
			}
			return lower + "+";
		}

		public static string GetNetworkType()
		{
			return Zenmetor.Platform.Networking.connectionStatus.ToString();
		}

		#endregion
	}
}
