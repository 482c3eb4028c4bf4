/*
 * Acts as the client-side facade between a PlayRules game-state model and the Env.cgs command
 * channel. Menus and gameplay call it to start and finish missions and duels, to buy, craft and
 * equip, and to decide which store items, badges and popups to show. AssignReference must run
 * before AssignGameState, which builds rules from the current reference and registers this object
 * as the rules callback receiver. Simple purchases change rules first and send their command with
 * an empty callback. Missions, duels, upgrades, supply collection and mystery boxes instead wait
 * for the server reply, often after flushing Env.netflow's queue behind a DialogWait modal.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.SoundManager;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using DLC;
using RewardData = Zenmetor.ContractKiller3.Game.Server.RewardData;

namespace Services
{
	/// <summary>
	/// Implements IPlayRulesCallbackReceiver so the PlayRules instance built in AssignGameState can
	/// report countable, weapon, equip and currency changes back through the On... methods, which
	/// turn them into GameMessenger messages.
	/// </summary>
	public class Play : Service, IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// PlayerPrefs key holding a comma-separated list of store item ids for upgrades bought
		/// with a running timer; AddUpgradeWithTimer appends to it and
		/// UpdateUpgradesStartedWithTimer prunes it.
		/// </summary>
		const string UPGRADE_STARTED_WITH_TIMER = "UPGRADE_STARTED_WITH_TIMER";
		/// <summary>
		/// PlayerPrefs key for an offer id saved after a finished mission or duel when its video
		/// was available; StartMission and StartDuel clear it, and TryToShowCVAOffer reads it once
		/// and then clears it.
		/// </summary>
		const string CVA_OFFER_ID = "cva_offer_id";
		/// <summary>
		/// Per-chapter PlayerPrefs key prefix; a missing key reads as 1, meaning the early unlock
		/// popup has not been shown yet, and it is set to 0 once the popup is created.
		/// </summary>
		const string EARLY_UNLOCK_PREFIX = "early_unlock_";

		/// <summary>
		/// Per-store-item PlayerPrefs key prefix; a value above 0 marks the item, and marked items
		/// drop out of GetDroneBadgeCount.
		/// </summary>
		const string STORE_ITEM_MARK_PREFIX = "item_mark_";

		/// <summary>
		/// Parsed reference tables used for every lookup in this class; it has to be set before
		/// AssignGameState because PlayRules and state conversion both receive it.
		/// </summary>
		public Reference reference;
		/// <summary>
		/// Replaced with a new instance on each AssignGameState, so it is null until the first game
		/// state is assigned and nearly every member depends on it.
		/// </summary>
		public PlayRules rules;

		/// <summary>
		/// Timeout passed unchanged to Telbeto's MarkMailAsRead in the last branch of
		/// PVPEventLostDuel.
		/// </summary>
		float TelbetoMailTimeout = 5f;

		public Play()
		{
		}

		#region Assigning

		/// <summary>
		/// Parses the bytes into a fresh Reference through a MemoryStream and only then hands it to
		/// the other overload, so if ParseTables throws, the previously assigned reference stays in
		/// place.
		/// </summary>
		public void AssignReference(byte[] referenceContent)
		{
			LoggerSingleton<GlobalLogger>.Info("Loading reference");
			Reference newReference = new Reference();
			MemoryStream stream = new MemoryStream(referenceContent);
			newReference.ParseTables(stream);
			AssignReference(newReference);
		}

		/// <summary>
		/// Upgrades the saved state to the newest format against the current reference before
		/// building rules, then applies audio and sensitivity settings and reports the score, both
		/// of which need rules to exist.
		/// </summary>
		public void AssignGameState(GameState gameState)
		{
			gameState = GameStateVersioning.ConvertToNewest(gameState, reference);
			rules = new PlayRules(reference, gameState, this);
			ApplyGameSettings(gameState.gameSettingsData);
			ScoreReporter.ReportScore();
		}

		public void AssignReference(Reference referenceToAssign)
		{
			reference = referenceToAssign;
		}

		/// <summary>
		/// Forwards to the reference's post-load step; call it after a reference has been assigned.
		/// </summary>
		public void CacheAllReferences()
		{
			reference.postLoadProcess();
		}

		/// <summary>
		/// Wraps RefreshEntities so any exception becomes a restart-type network error dialog sent
		/// through Env.networkWatchdog before the exception is rethrown.
		/// </summary>
		public void RefreshAllReferences()
		{
			try
			{
				reference.RefreshEntities();
			}
			catch
			{
				LoggerSingleton<GlobalLogger>.Critical("NETWORK ERROR. CAN'T VALIDATE OVERRIDES.");
				NetworkErrorDesc error = new NetworkErrorDesc();
				error.printoutUI = "Error on validate overrides.";

				error.caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR");
				error.message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
				error.dialogType = ErrorDialogType.Restart;

				Env.networkWatchdog.ErrorDispatch(error);

				// A bare throw rethrows the original exception with its stack trace, so callers
				// still see the failure after the dialog has been dispatched.
				throw;
			}
		}
		#endregion

		public GameState CloneState()
		{
			// Encodes the live state to JSON and decodes it into a new GameState, giving a deep
			// copy whose objects are separate from rules.gameState.
			var state = Zenmetor.JSON.JSONCodec.Decode<GameState>(Zenmetor.JSON.JSONCodec.Encode(rules.gameState,true));
			return state;
		}

		#region PlayRuleCallbackReceiver

		/// <summary>
		/// Applies the purchase to rules first so that listeners of MessageIAPPurchaised already
		/// see the updated state.
		/// </summary>
		public void AddPurchaisedIAP(IAPRef iap)
		{
			rules.PurchaseIAP(iap);
			GameMessenger.Get<MessageIAPPurchaised>().Send();
		}

		#region Private
		/// <summary>
		/// Music and sound volumes are switched to 1 or 0 only when neither Env.trialPay nor
		/// Env.videoAds has an enabled offer (a null service counts as not enabled); the
		/// sensitivity message is sent in every case.
		/// </summary>
		void ApplyGameSettings(GameSettingsData settings)
		{
			if (Env.trialPay == null || !Env.trialPay.offerEnabled)
			{
				if (Env.videoAds == null || !Env.videoAds.offerEnabled)
				{
					SoundManager.Instance.VolumeMusic = settings.MusicEnabled ? 1f : 0f;
					SoundManager.Instance.VolumeSounds = settings.SoundsEnabled ? 1f : 0f;
				}
			}
			GameMessenger.Get<MessageSensitivityChanged>().Send(settings.SensivityLevel);
		}
		#endregion

		public void OnAddCountable(string itemId)
		{
			// Sends the absolute count read back from the inventory, not the amount that was
			// added.
			GameMessenger.Get<MessageCountableAmountChanged>().Send(itemId, rules.gameState.Inventory.GetCountableItemCount(itemId));
		}

		public void OnAddWeapon(string itemId)
		{
			// Registers the weapon with Env.player using its reference entry before announcing it,
			// so message listeners can already find it there.
			Env.player.AddWeapon(reference, reference.Get<PlayerWeaponRef>(itemId));
			GameMessenger.Get<MessageWeaponAdded>().Send(itemId);
		}

		public void OnEquipItem(string itemId)
		{
			GameMessenger.Get<MessageItemEquipped>().Send(itemId);
		}

		public void OnCurrencyAmountChanged(CountableItem.Type currency, int newAmount)
		{
			GameMessenger.Get<MessageCountableAmountChanged>().Send(CountableItem.id(currency), newAmount);
			// Defers the pending VIP reward check: the sequence waits one frame, then waits until
			// ScreensManager exists and allows switching, so verification never runs inside the
			// same frame as the currency change.
			new ActionSequence
			(
				new ActionWait1Frame(),
				new ActionTrigger(() => ScreensManager.Instance != null && ScreensManager.Instance.IsSwitchEnabled),
				new ActionCall(CheckAndProcessPendingVIPEventRewards)
			).Start();
		}
		#endregion

		#region Watchdog
		public void OnAddWatchdogItem(string itemId)
		{
			// Looks up the watchdog item with the matching id in the game state and registers it
			// at the current server time; if no item matches, Find returns null and that null is
			// passed on.
			Env.watchdog.AddWatcher(rules.gameState.WatchdogItems.Find(wd => wd.Id == itemId), Env.serverTime.UtcNow);
			GameMessenger.Get<MessageWatchdogItemAdded>().Send(itemId);
		}
		#endregion

		#region Access & mission
		/// <summary>
		/// Pauses notifications, clears any saved offer id and sets the GameplayRunning flag right
		/// away, but changes rules only after the server accepts the start, using server time.
		/// </summary>
		public void StartMission(string id)
		{
			Env.helpShift.PauseDisplayNotifications();

			PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
			Env.flags.Set(EnvFlags.GameplayRunning);
			Env.cgs.SendCmd_startMission(new Cmd_startMission.Request.Parameters
			{
				missionID = id
			}, (s) =>
			{
				rules.StartMission(id, Env.serverTime.UtcNow);
				// Starting a walled-garden bot mission is followed by an energy message, since
				// these missions are the only kind here that report the changed EnergyBars.
				if (reference.Get<MissionRef>(id) is PVPWalledGardenBotRef)
				{
					GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
				}

				if (PrototypeGame.Mission != null && PrototypeGame.Mission.IsPVP)
				{
					Env.gameAnalytics.PROG__MISSION_STARTED__PVP(0);
				}
				else
				{
					Env.gameAnalytics.PROG__MISSION_STARTED();
				}
			});
		}

		/// <summary>
		/// Resets per-mission static flags and shows a wait modal that
		/// OnFinishMissionCommandComplete hides once the server replies.
		/// </summary>
		public void FinishMission(MissionResult missionResult)
		{
			Env.staticData.LastMissionCompleted = missionResult.win;
			Env.staticData.MapChangesShowed = false;
			Env.staticData.RateMeShowed = false;

			DialogWait.ShowModal();

			ObjectiveController objectiveController = GameplayController.ObjectiveController;
			var objectiveResult = objectiveController.Objective.Result;
			// Stored for TryToShowOneTimeOffer, which reads it back to match losses by their
			// specific cause.
			PlayerPrefs.SetInt("LastMissionObjectiveResult", (int)objectiveResult);
			bool didPlayerForfeit = objectiveResult == ObjectiveResult.Forfeit;

			// CVA
			var offer = rules.GetCVAOffer(missionResult.win);
			// The offer video counts as available only when the player did not forfeit, an offer
			// exists and the first zone id containing the lower-cased telbeToEndPoint text is
			// preloaded; if no zone id matches, FirstOrDefault passes null to the preload check.
			bool isOfferVideoAvailable = !didPlayerForfeit && offer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(offer.adColonyZoneIds.Where(x => x.Contains(Env.ids.telbeToEndPoint.ToString().ToLower())).FirstOrDefault());
			Env.cgs.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters
			{
				result = missionResult,
				isOfferVideoAvailaible = isOfferVideoAvailable,
			}, response =>
			{
				Env.serverTime.UpdateServerTime(response.serverTime);
				// The client's own win flag overwrites the response field before processing, so
				// later steps use the result reported by gameplay.
				response.win = missionResult.win;
				OnFinishMissionCommandComplete(response, isOfferVideoAvailable, missionResult.armorSufferedDamage);
				if (isOfferVideoAvailable)
				{
					// The offer id is saved only after the server reply, so TryToShowCVAOffer
					// finds it when the menus return.
					PlayerPrefs.SetString(CVA_OFFER_ID, offer.id);
				}
				Env.helpShift.ResumeDisplayNotifications();
			});
		}

		/// <summary>
		/// Currency is consumed and the opponent search recorded only inside the server callback,
		/// and Done runs after both.
		/// </summary>
		public void FindWGOpponent(CountableItem.Type currency, int price, bool withConversion, Action Done)
		{
			Env.cgs.SendCmd_findWGOpponent(()=>
			{
				rules.ConsumeCurrency(null, currency, price, withConversion);
				Env.gameAnalytics.ECO__CURRENCY_SINK(price, currency, Analytics.SINK_REASON.PVP_OPPONENT);
				rules.ProcessFindingOpponent();
				Done();
			});
			
		}

		public void TryToFindOpponent(Action<CountableItem.Type, int, bool> findOpponent, Action onFail)
		{
			// Runs the shared TryToBuy flow with no store item, conversion allowed and
			// findingOpponent set; the wrapper drops the item argument and forwards currency,
			// price and conversion choice to findOpponent.
			TryToBuy(null, rules.GetPvpFindCurrency(), rules.GetPvpFindPrice(), true, (item,currency, price, withConversion) => 
			{
				findOpponent(currency, price, withConversion);
			}, onFail, true);
		}

		public void FindOpponent(string id, CountableItem.Type currency, int price, bool withConversion, Action<Cmd_findOpponent.Response> onFound)
		{
			// The server reply decides what happens; onFound is called whether or not
			// opponentStats came back.
			Env.cgs.SendCmd_findOpponent(new Cmd_findOpponent.Request.Parameters() {opponentID = id, withConversion = withConversion}, (response) =>
			{
				if (response.opponentStats != null)
				{
					Analytics.Calculator.SetOpponentVP(response.opponentStats.victoryPoints);
					// Currency is charged only for a search without an opponent id; looking up a
					// named opponent stores duel data but costs nothing here.
					if (string.IsNullOrEmpty(id))
					{
						rules.ConsumeCurrency(null, currency, price, withConversion);
						Env.gameAnalytics.ECO__CURRENCY_SINK(price, currency, Analytics.SINK_REASON.PVP_OPPONENT);
						rules.ProcessFindingOpponent();
					}
					rules.StoreDuelData(response.duelData);
				}
				onFound(response);
			});
		}

		/// <summary>
		/// Flushes the queued operations first, so the duel start command is sent after every
		/// pending command.
		/// </summary>
		public void StartDuel(string mailId, bool allIn, Action onComplete)
		{
			PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
			Env.flags.Set(EnvFlags.GameplayRunning);
			Env.netflow.FlushOperationsQueue(() => StartDuelImpl(mailId, allIn, onComplete));
		}

		private void StartDuelImpl(string mailID, bool allIn, Action onComplete)
		{
			Env.helpShift.PauseDisplayNotifications();

			// The opponent comes from the ActiveDuelData stored by FindOpponent, and
			// rules.StartDuel runs only after the server confirms.
			Env.cgs.SendCmd_startDuel(new Cmd_startDuel.Request.Parameters { opponentID = rules.gameState.ActiveDuelData.opponentId, revengedMailID = mailID, allIn = allIn }, (response) =>
			{
				rules.StartDuel(mailID, allIn, Env.serverTime.UtcNow);
				GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
				LangUtils.InvokeEvent(onComplete);
			});
		}

		/// <summary>
		/// Same flow as FinishMission, but it uses the PVP offer, stores no objective result and
		/// hides the modal right when the reply arrives.
		/// </summary>
		public void FinishDuel(MissionResult missionResult)
		{
			DialogWait.ShowModal();

			ObjectiveController objectiveController = GameplayController.ObjectiveController;
			bool didPlayerForfeit = objectiveController.Objective.Result == ObjectiveResult.Forfeit;

			// CVA
			var offer = rules.GetCVAPVPOffer(missionResult.win);
			bool isOfferVideoAvailable = !didPlayerForfeit && offer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(offer.adColonyZoneIds.Where(x => x.Contains(Env.ids.telbeToEndPoint.ToString().ToLower())).FirstOrDefault());
			Env.cgs.SendCmd_finishDuel(new Cmd_finishDuel.Request.Parameters
			{
				result = missionResult,
				isOfferVideoAvailaible = isOfferVideoAvailable
			}, (response) =>
			{
				DialogWait.HideModal();
				Env.serverTime.UpdateServerTime(response.serverTime);
				OnFinishDuelCommandComplete(response, isOfferVideoAvailable, missionResult.armorSufferedDamage);
				if (isOfferVideoAvailable)
				{
					PlayerPrefs.SetString(CVA_OFFER_ID, offer.id);
				}
				Env.helpShift.ResumeDisplayNotifications();
			});
		}
		#endregion

		#region VIP Event
		/// <summary>
		/// Does nothing without pending rewards; otherwise flushes queued operations and sends a
		/// snapshot copy of the pending ids for server verification.
		/// </summary>
		public void CheckAndProcessPendingVIPEventRewards()
		{
			if (rules.gameState.PlayerData.PendingVIPEventRewards.Count > 0)
			{
				DialogWait.ShowModal();
				Env.netflow.FlushOperationsQueue(() =>
				{
					Env.cgs.SendCmd_verifyVIPEventReward(new Cmd_verifyVIPEventReward.Request.Parameters()
					{
						rewardIds = rules.gameState.PlayerData.PendingVIPEventRewards.ToList()
					}, response =>
					{
						var rewardsQueue = new Queue<Action>();
						var craftPartRewardQueue = new Queue<Action>();
						DialogWait.HideModal();
						// The whole pending list is cleared on reply, including ids the server did
						// not return as verified.
						rules.gameState.PlayerData.PendingVIPEventRewards.Clear();

						// Walks the verified ids backwards, so the last id is handled first and is
						// the only one whose dialog gets shouldRedirect set to true.
						for (int i = response.verifiedRewardIds.Count - 1; i >= 0; i--)
						{
							var id = response.verifiedRewardIds[i];
							var reward = reference.Find<VIPEventRewardRef>(id);
							string guid = Analytics.Calculator.CreateSINK_GUID(id);
							Env.gameAnalytics.ECO__ITEM_SOURCE(new Analytics.EconomyContext
							{
								itemId = id,
								itemCategoryId = ("ts_event_reward"),
								itemAmount = 1
							});
							// Tags the sink id for each currency this reward grants, and below for
							// each granted store item, before the reward is applied.
							if (reward.sc > 0)
							{
								Analytics.Calculator.SetSINK_GUID("sc", guid);
							}
							if (reward.hc > 0)
							{
								Analytics.Calculator.SetSINK_GUID("hc", guid);
							}
							if (reward.tc > 0)
							{
								Analytics.Calculator.SetSINK_GUID("tc", guid);
							}
							if (reward.store_item_ids.Count > 0)
							{
								for (int j = 0; j < reward.store_item_ids.Count; j++)
								{
									var storeItem = reference.Get<StoreItemRef>(reward.store_item_ids[j]);
									Analytics.Calculator.SetSINK_GUID(storeItem.Get_item_id(), guid);
								}
							}

							// The reward is granted before the current event is refreshed, so the
							// refreshed event reflects it.
							rules.GiveVIPEventReward(id);

							var vipEvent = rules.RefreshAndGetCurrentVIPEvent();
							if (vipEvent != null)
							{

								reward = vipEvent.rewards.Find(r => r.id == id);
								int previousRewardIndex = vipEvent.rewards.IndexOf(reward);
								// A new-level dialog is queued only for a reward with neighbours
								// on both sides that shares the previous reward's level and is
								// lower than the next; with levels [1, 1, 2], index 1 qualifies
								// and announces level 2, while the first and last rewards never
								// do.
								if (previousRewardIndex > 0 && previousRewardIndex < vipEvent.rewards.Count - 1)
								{
									VIPEventRewardRef previousReward = vipEvent.rewards[previousRewardIndex - 1];
									VIPEventRewardRef nextReward = vipEvent.rewards[previousRewardIndex + 1];
									if (reward.level == previousReward.level && reward.level < nextReward.level)
									{
										rewardsQueue.Enqueue(() => VIPEventNewLevelDialog.Create(vipEvent, nextReward.level));
									}
								}
							}

							bool shouldRedirect = (i == response.verifiedRewardIds.Count - 1);
							var rewardStoreItemIds = reward.store_item_ids.ToList();
							// Works on a copy of the reward's store item list, taking out one
							// craft-part item per pass until none remain; parts not tied to
							// weapons are removed but get no dialog.
							while (true)
							{
								var craftPartStoreItem = rewardStoreItemIds.Select(s => reference.Get<StoreItemRef>(s)).FirstOrDefault(s => s.item is CraftPartRef);
								if (craftPartStoreItem == null)
								{
									//none craft part found
									break;
								}
								
								rewardStoreItemIds.Remove(craftPartStoreItem.id);

								var craftPartRef = craftPartStoreItem.item as CraftPartRef;
								
								//it's not associated with weapons
								if (craftPartRef.IsWeaponPart() == false)
									continue;
								
								// The flag is read before the enqueue and the queue spans the
								// whole response, so only the very first craft-part dialog of the
								// batch is told to go to crafting.
								bool goToCraft = craftPartRewardQueue.Count == 0;
								craftPartRewardQueue.Enqueue(() => CraftPartRewardDialog.Create(craftPartStoreItem, goToCraft, null));									
							}

							// The reward dialog receives the full original store item list, not
							// the copy trimmed of craft parts.
							rewardsQueue.Enqueue(() => VIPEventRewardDialog.Create(reward.hc_goal, reward.store_item_ids, shouldRedirect));
						}

						// All craft-part dialogs are opened before any reward or level dialogs
						// because the two queues are drained in this order.
						while (craftPartRewardQueue.Count > 0) 
							craftPartRewardQueue.Dequeue()();
						
						while (rewardsQueue.Count > 0)
							rewardsQueue.Dequeue()();
				}); });
			}
		}

		/// <summary>
		/// Returns the stored spend only while a VIP event is current; with no current event it
		/// returns 0 even if a value remains in PlayerData.
		/// </summary>
		public int GetCurrentVIPEventHCSpent()
		{
			if (PlayRulesVIPEvent.GetCurrentVIPEvent(rules) != null)
			{
				return rules.gameState.PlayerData.CurrentVIPEventHCSpent;
			}

			return 0;
		}

		public VIPEventRewardRef GetPrevVIPGoal()
		{
			var epic = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			if (epic == null)
			{
				return null;
			}

			var hcSpent = GetCurrentVIPEventHCSpent();

			// FindLast returns the last reward in list order whose goal is already reached, or
			// null when none is.
			return epic.rewards.FindLast(g => g.hc_goal <= hcSpent);
		}

		public VIPEventRewardRef GetNextVIPGoal()
		{
			var epic = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			if (epic == null)
			{
				return null;
			}

			var hcSpent = GetCurrentVIPEventHCSpent();

			// Find returns the first reward in list order whose goal is still above the spend, or
			// null once every goal is met.
			return epic.rewards.Find(g => g.hc_goal > hcSpent);
		}

		public int GetHCToVIPReward()
		{
			var goal = GetNextVIPGoal();
			if (goal == null)
			{
				return 0;
			}
			// Example: next goal 500 and spend 320 give 180; the result is 0 when no goal remains.
			return goal.hc_goal - GetCurrentVIPEventHCSpent();
		}

		/// <summary>
		/// Reports the level of the next goal; once every goal is reached it falls back to the last
		/// reached goal's level, and it returns 0 when neither exists.
		/// </summary>
		public int GetCurrentVIPLevel()
		{
			var goal = GetNextVIPGoal();
			if (goal == null)
			{
				var prevGoal = GetPrevVIPGoal();
				return prevGoal != null ? prevGoal.level : 0;
			}

			return goal.level;
		}

		public VIPEventRewardRef GetTopVIPRewardForLevel(int level)
		{
			var epic = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			if (epic == null)
			{
				return null;
			}

			// FindLast returns the last reward in list order with that level, or null when no
			// reward has it.
			var reward = epic.rewards.FindLast(r => r.level == level);

			return reward;
		}
		#endregion

		#region Player

		/// <summary>
		/// Takes the lowest lock level among currencies whose price is positive; example: sc price
		/// 100 with lock 5, hc price 0, tc price 20 with lock 3 gives 3. An item with no positive
		/// price returns int.MaxValue.
		/// </summary>
		public int GetUnlockLevel(StoreItemRef itemRef)
		{
			int unlockLevel = int.MaxValue;
			int scPrice = rules.GetPrice(itemRef, CountableItem.Type.sc);
			int hcPrice = rules.GetPrice(itemRef, CountableItem.Type.hc);
			int tcPrice = rules.GetPrice(itemRef, CountableItem.Type.tc);

			if (scPrice > 0)
				unlockLevel = Mathf.Min(unlockLevel, rules.GetLock(itemRef, CountableItem.Type.sc));

			if (hcPrice > 0)
				unlockLevel = Mathf.Min(unlockLevel, rules.GetLock(itemRef, CountableItem.Type.hc));

			if (tcPrice > 0)
				unlockLevel = Mathf.Min(unlockLevel, rules.GetLock(itemRef, CountableItem.Type.tc));

			return unlockLevel;
		}

		public string GetLastCompletedMissionId()
		{
			// Expects at least one completed mission; Enumerable.Last throws
			// InvalidOperationException on an empty list.
			return rules.gameState.PlayerData.CompletedMissions_02.Last().Id;
		}
		#endregion

		#region Access

		public float GetTier(string id)
		{
			// Entities that do not implement ITierRef, or that the cast rejects, report tier 0.
			var itemRef = reference.Get<EntityRef>(id) as ITierRef;
			if (itemRef != null)
			{
				return itemRef.tier;
			}
			return 0f;
		}

		public int GetPower(EntityRef itemRef)
		{
			// Passes the id and the ref as IPowerRef, which becomes null for entities without that
			// interface, and leaves the computation to rules.
			return rules.GetPower(itemRef.id, itemRef as IPowerRef);
		}

		public int GetPower(IUpgradableParameterInfoProvider infoProvider)
		{
			return rules.GetPower(infoProvider.Id, infoProvider.Ref);
		}

		/// <summary>
		/// Owned items show the rules power; unowned items show the base power from the reference,
		/// and entities without IPowerRef show 0.
		/// </summary>
		public int GetShownPower(EntityRef itemRef)
		{
			if (rules.gameState.Inventory.HasItem(itemRef.id))
			{
				return GetPower(itemRef);
			}
			else
			{
				var powetItem = itemRef as IPowerRef;
				if (powetItem != null)
				{
					return powetItem.power;
				}
			}
			return 0;
		}

		public int GetMaxWeaponPower(PlayerWeaponRef weapon)
		{
			// Adds every upgrade's power to the base value whether or not it is bought; example:
			// base 40 with upgrades of 5 and 10 gives 55.
			int power = weapon.power;

			foreach(WeaponUpgradeRef upgrade in weapon.upgrades)
			{
				power += upgrade.power;
			}

			return power;
		}

		/// <summary>
		/// Only weapons present in the inventory are checked against Env.player; any other id
		/// returns false.
		/// </summary>
		public bool IsWeaponUpgraded(string id)
		{
			if (rules.gameState.Inventory.HasWeapon(id))
			{
				PlayerWeaponDescriptor descriptor = Env.player.GetWeapon(id);
				return descriptor.GetUpgradesCount() > 0;
			}
			return false;
		}

		private CategoryRef GetItemCategoty(StoreItemRef item)
		{
			string categoryId = item.Get_category_id();

			// Items without a category id have no category and are skipped by
			// GetStoreCategoryForWeaponType.
			if (string.IsNullOrEmpty(categoryId))
			{
				return null;
			}

			return Env.play.reference.Get<CategoryRef>(categoryId);
		}

		/// <summary>
		/// Returns the category of the first store item in reference order that sits in an in-store
		/// category and holds a player weapon of the given type, or null.
		/// </summary>
		public CategoryRef GetStoreCategoryForWeaponType(WeaponType type)
		{
			var items = reference.GetAll<StoreItemRef>();
			foreach(var item in items)
			{
				CategoryRef category = GetItemCategoty(item);
				if (category != null && category.in_store)
				{
					var weapon = Env.play.reference.Find<PlayerWeaponRef>(item.Get_item_id());
					if (weapon != null && weapon.type == type)
					{
						return category;
					}
				}
			}
			return null;
		}

		public IEnumerable<StoreItemRef> GetStoreItemsInStore(Func<StoreItemRef, bool> filter)
		{
			// The query runs lazily, so the hidden check and filter are evaluated against the game
			// state at the time of enumeration, not when this method is called.
			return reference.GetAll<StoreItemRef>().Where(i => !IsHiddenInStore(i) && filter(i));
		}

		public IEnumerable<StoreItemRef> GetStoreItemsInStoreCraftCategory()
		{
			return GetStoreItemsInStore(GetCraftCategoryFilter());
		}

		public IEnumerable<StoreItemRef> GetStoreItemsInStoreDroneCategory()
		{
			return GetStoreItemsInStore(GetDroneCategoryFilter());
		}

		public Func<StoreItemRef, bool> GetCraftCategoryFilter()
		{
			// Limits the craft view to store items holding a player weapon that rules says can be
			// crafted.
			return s => s.item is PlayerWeaponRef && Env.play.rules.CanBeCrafted(s);
		}

		public Func<StoreItemRef, bool> GetDroneCategoryFilter()
		{
			return s => s.Get_category_id() == "drones";
		}

		public InventoryDroneRef GetActiveDrone()
		{
			// A drone is returned only while it is equipped and its countable amount is above 0.
			var droneId = rules.gameState.Inventory.GetEquippedDroneId();
			if (string.IsNullOrEmpty(droneId) == false)
			{
				var drone = Env.play.reference.Get<InventoryDroneRef>(droneId);
				if (rules.gameState.Inventory.GetCountableItemCount(drone.id) > 0)
				{
					return drone;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null for an empty or unknown drone id, otherwise the first store item whose item
		/// id is the drone's.
		/// </summary>
		public StoreItemRef GetStoreItemForDrone(string droneId)
		{
			if (!string.IsNullOrEmpty(droneId))
			{
				var drone = Env.play.reference.Find<InventoryDroneRef>(droneId);
				if (drone != null)
				{
					return Env.play.GetStoreItemFor(drone);
				}
			}
			return null;
		}

		private bool IsItemArmor(StoreItemRef item)
		{
			EntityRef entityRef = reference.Find<EntityRef>(item.Get_item_id());
			return entityRef is ArmorRef;
		}

		public bool IsUpgradeHidden(UpgradeRef upgrade)
		{
			// Only base upgrades whose parameter_type is tier count as hidden.
			return upgrade is BaseUpgradeRef && (upgrade as BaseUpgradeRef).parameter_type == BaseUpgradeRef.Type.tier;
		}

		/// <summary>
		/// An item is on sale when any of the three currencies has a new price above 0 and rules
		/// also says it can be bought.
		/// </summary>
		public bool IsOnSale(StoreItemRef itemRef)
		{
			bool hasDiscount =
				HasNewPrice(itemRef, CountableItem.Type.sc) ||
				HasNewPrice(itemRef, CountableItem.Type.hc) ||
				HasNewPrice(itemRef, CountableItem.Type.tc);

			bool canActuallyBeBoght = rules.CanBeBought(itemRef, true);

			return hasDiscount && canActuallyBeBoght;
		}

		/// <summary>
		/// Mystery boxes also need at least one content item carrying a box badge; this calls
		/// IsWithBoxBadge, which in turn calls back into this method for each content item.
		/// </summary>
		public bool CanHaveBadge(StoreItemRef itemRef)
		{
			bool canBeBoughtOrCrafted = rules.CanBeBought(itemRef, true) || rules.CanBeCrafted(itemRef);

			bool boxHasNoBadgedItems = false;
			if (itemRef is MysteryBoxRef)
			{
				boxHasNoBadgedItems = !(itemRef as MysteryBoxRef).items.Any(i => this.IsWithBoxBadge(reference.Get<StoreItemRef>(i.storeItemId)));
			}

			return canBeBoughtOrCrafted && !boxHasNoBadgedItems;
		}

		public bool IsWithItemBadge(StoreItemRef itemRef)
		{
			return !string.IsNullOrEmpty(itemRef.Get_lid_badge_text()) && CanHaveBadge(itemRef);
		}

		public bool IsWithCategoryBadge(StoreItemRef itemRef)
		{
			return !string.IsNullOrEmpty(itemRef.Get_lid_category_badge_text()) && CanHaveBadge(itemRef);
		}

		public bool IsWithStoreBadge(StoreItemRef itemRef)
		{
			return !string.IsNullOrEmpty(itemRef.Get_lid_store_badge_text()) && CanHaveBadge(itemRef);
		}

		public bool IsWithCraftBadge(StoreItemRef itemRef)
		{
			return !string.IsNullOrEmpty(itemRef.Get_lid_craft_badge_text()) && CanHaveBadge(itemRef);
		}

		public bool IsWithBoxBadge(StoreItemRef itemRef)
		{
			return !string.IsNullOrEmpty(itemRef.Get_lid_box_badge_text()) && CanHaveBadge(itemRef);
		}

		public StoreItemRef GetStoreItemWithCategoryBadgeInCategory(CategoryRef category)
		{
			return GetStoreItemWithBadgeInCategory(category, IsWithCategoryBadge);
		}

		public StoreItemRef GetStoreItemWithStoreBadgeInCategory(CategoryRef category)
		{
			return GetStoreItemWithBadgeInCategory(category, IsWithStoreBadge);
		}

		/// <summary>
		/// Among items that pass the badge check, sit in the category and are visible, the one with
		/// the lowest sale order wins; null when none qualify.
		/// </summary>
		private StoreItemRef GetStoreItemWithBadgeInCategory(CategoryRef category, Func<StoreItemRef, bool> badgeCheckFunction)
		{
			var items = reference.GetAll<StoreItemRef>();

			var itemsWithBadge = items.Where(i => badgeCheckFunction(i) && i.Get_category_id() == category.id && !IsHiddenInStore(i));
			return itemsWithBadge.OrderBy(i => i.Get_sale_order()).FirstOrDefault();
		}

		public StoreItemRef GetStoreItemWithBadgeInStore()
		{
			// Picks the best store-badged item of each in-store category, then the lowest sale
			// order across those winners.
			var allStoreItemsWithStoreBadge = reference.GetAll<CategoryRef>().Where(c=>c.in_store).Select(c=>GetStoreItemWithStoreBadgeInCategory(c)).Where(i=>i!=null);
			return allStoreItemsWithStoreBadge.OrderBy(i => i.Get_sale_order()).FirstOrDefault();
		}

		public StoreItemRef GetStoreItemWithBadgeInCraft()
		{
			var items = reference.GetAll<StoreItemRef>();

			var weaponsWithBadge = items.Where(i => i.item is PlayerWeaponRef && IsWithCraftBadge(i) && !IsHiddenInStore(i));
			return weaponsWithBadge.OrderBy(i => i.Get_sale_order()).FirstOrDefault();
		}

		public bool IsWithBadge(ChapterRef chapter)
		{
			// A chapter keeps its badge while it has badge text and its pack is not up to date, or
			// it is marked as promo.
			return !string.IsNullOrEmpty(chapter.Get_lid_badge_text()) && (chapter.GetStatus() != DLC.AssetBundlePack.Status.UpToDate || chapter.Get_promo());
		}

		public ChapterRef GetChapterWithBadge()
		{
			var chapters = reference.GetAll<ChapterRef>();

			return chapters.FirstOrDefault(c => IsWithBadge(c));
		}

		public int GetDroneBadgeCount()
		{
			// Counts drone-category store items that can be crafted now and have not been marked
			// through ToggleItemMark.
			return GetStoreItemsInStoreDroneCategory().Count(s => rules.CanBeCraftedNow(s) && !IsItemMarked(s));
		}

		public bool IsItemMarked(StoreItemRef item)
		{
			// A missing key reads as 0, so items start unmarked.
			return PlayerPrefs.GetInt(STORE_ITEM_MARK_PREFIX + item.id) > 0;
		}

		public void ToggleItemMark(StoreItemRef item, bool mark)
		{
			PlayerPrefs.SetInt(STORE_ITEM_MARK_PREFIX + item.id, mark ? 1 : 0);
		}

		public bool HasNewPrice(StoreItemRef item, CountableItem.Type currency)
		{
			return rules.GetNewPrice(item, currency) > 0;
		}

		/// <summary>
		/// Checks in a fixed order: owned items are never hidden, unavailable item packs always
		/// are, and redirect-enabled items stay visible while they are reachable through a VIP
		/// goal, a box, an event or a pack; only then do the hidden flag and mission rules apply.
		/// </summary>
		public bool IsHiddenInStore(StoreItemRef item)
		{
			if (rules.gameState.Inventory.HasItem(item.Get_item_id())) return false;

			if (item is ItemPackRef)
			{
				bool isAvailable = IsItemPackAvailable(item as ItemPackRef);
				if (!isAvailable) return true;
			}

			string afterMission = item.Get_hidden_after_mission();
			string beforeMission = item.Get_hidden_before_mission();
			
			if (item.Get_redirect_enabled())
			{
				if (this.IsItemInCurrentVIPGoals(item)) return false;
				if (this.GetMysteryBoxWithContent(item) != null) return false;
				if (this.GetCurrentEventWithReward(item) != null) return false;
				if (this.GetItemPackWithContent(item) != null) return false;
			}

			// Example: with hidden_after_mission set to a mission the player completed, the item
			// is hidden; with hidden_before_mission set to an uncompleted one, it is hidden too.
			return (item.Get_hidden() ||
					(!string.IsNullOrEmpty(afterMission) && rules.IsMissionCompleted(afterMission)) || 
					(!string.IsNullOrEmpty(beforeMission) && !rules.IsMissionCompleted(beforeMission)));
		}

		public MysteryBoxRef GetMysteryBoxWithContent(StoreItemRef item)
		{
			// Boxes and packs return null at once, which also stops IsHiddenInStore from recursing
			// back through the boxes it checks.
			if (item is MysteryBoxRef || item is ItemPackRef) return null;

			foreach (var box in reference.GetAll<MysteryBoxRef>())
			{
				if (this.IsHiddenInStore(box)) continue;
				if (!reference.Get<CategoryRef>(box.Get_category_id()).in_store) continue;
				// A box matches when any of its contents refers to the same item entity, even
				// through a different store item.
				if (box.items.Exists(i => reference.Get<StoreItemRef>(i.storeItemId).item == item.item)) return box;
			}

			return null;
		}


		public PVPEventRef GetCurrentEventWithReward(StoreItemRef item)
		{
			// Returns the first current event whose reward list contains this store item id, or
			// null.
			if (item is MysteryBoxRef || item is ItemPackRef) return null;

			PVPEventRef eventRef = null;
			var events = Env.leaderboards.GetCurrentEventsRefs();
			if (events.Count > 0)
			{
				foreach (var epic in events)
				{
					var rew = epic.rewards.Exists(r => r.store_item_ids.Contains(item.id));
					if (rew)
					{
						eventRef = epic;
						break;
					}
				}
			}

			return eventRef;
		}

		/// <summary>
		/// Only rewards sharing the next goal's level are searched, and matches compare item ids
		/// rather than store item ids.
		/// </summary>
		public bool IsItemInCurrentVIPGoals(StoreItemRef item)
		{
			var vipEventRef = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
			if (vipEventRef == null) return false;
			var goal = GetNextVIPGoal();
			if (goal == null) return false;

			foreach (var g in vipEventRef.rewards)
			{
				if (g.level == goal.level)
				{
					foreach (var rew in g.store_item_ids)
					{
						var reward = reference.Get<StoreItemRef>(rew);
						if (reward.Get_item_id() == item.Get_item_id()) return true; 
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first visible, in-store pack listing this store item id, or null.
		/// </summary>
		public ItemPackRef GetItemPackWithContent(StoreItemRef item)
		{
			if (item is MysteryBoxRef || item is ItemPackRef) return null;

			foreach(var pack in reference.GetAll<ItemPackRef>())
			{
				if (this.IsHiddenInStore(pack)) continue;
				if (!reference.Get<CategoryRef>(pack.Get_category_id()).in_store) continue;
				if (pack.store_item_ids.Contains(item.id)) return pack;
			}
			
			return null;
		}


		/// <summary>
		/// A pack counts as available while at least one weapon in it is not owned; a pack holding
		/// no weapons is never available.
		/// </summary>
		public bool IsItemPackAvailable(ItemPackRef itemPack)
		{
			foreach (string storeItemId in itemPack.store_item_ids)
			{
				StoreItemRef storeItemRef = reference.Get<StoreItemRef>(storeItemId);
				EntityRef entityRef = reference.Get<EntityRef>(storeItemRef.Get_item_id());
				if (entityRef is PlayerWeaponRef)
				{
					if (!rules.gameState.Inventory.HasWeapon(entityRef.id))
					{
						return true;
					}
				}
			}
			return false;
		}

		public LimitedTimeOfferRef GetActiveLimitedTimeOffer()
		{
			// Scans watchdog items from the end of the list backwards and returns the first
			// limited-time offer whose two item packs are both still available.
			for(int i = rules.gameState.WatchdogItems.Count - 1; i >= 0; --i)
			{
				WatchdogItem wi = rules.gameState.WatchdogItems[i];
				EntityRef entityRef = reference.Get<EntityRef>(wi.Id);
				if (entityRef is LimitedTimeOfferRef)
				{
					var lto = entityRef as LimitedTimeOfferRef;

					ItemPackRef itemsPack1 = reference.Get<ItemPackRef>(lto.item_pack_1);
					ItemPackRef itemsPack2 = reference.Get<ItemPackRef>(lto.item_pack_2);

					if (IsItemPackAvailable(itemsPack1) && IsItemPackAvailable(itemsPack2))
					{
						return entityRef as LimitedTimeOfferRef;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Evaluates every one-time offer attached to the last played mission and may open several
		/// dialogs in a single call, one for each offer passing all checks.
		/// </summary>
		public void TryToShowOneTimeOffer()
		{
			var lastPlayedMissionId = rules.gameState.LastPlayedMissionID;
			if (!string.IsNullOrEmpty(lastPlayedMissionId))
			{
				MissionRef lastPlayedMission = reference.Get<MissionRef>(lastPlayedMissionId);
				bool isPlayerMonetized = Env.play.rules.gameState.PlayerData.IAPsPurchased > 0;
				// Completion is read from the completed-missions list, so a mission won earlier
				// still counts as complete after a later loss.
				bool isMissionComplete = rules.gameState.PlayerData.CompletedMissions_02.Find(m => m.Id == lastPlayedMissionId) != null;
				ObjectiveResult result = (ObjectiveResult)PlayerPrefs.GetInt("LastMissionObjectiveResult");
				foreach (OneTimeOfferRef oneTimeOfferRef in lastPlayedMission.one_time_offer_refs)
				{
					if (Env.offers.IsOneTimeOfferForbidden(oneTimeOfferRef.id))
						continue;

					// Forced offers skip the monetization test; otherwise an offer needs Any, or
					// Yes for a player with at least one IAP, or No for one without.
					if (!Env.offers.IsOneTimeOfferForced(oneTimeOfferRef.id))
					{
						bool checkPlayerIsMonetized = false;
						checkPlayerIsMonetized = checkPlayerIsMonetized || oneTimeOfferRef.HasMonetized == MonetizationType.Any;
						checkPlayerIsMonetized = checkPlayerIsMonetized || (isPlayerMonetized && oneTimeOfferRef.HasMonetized == MonetizationType.Yes);
						checkPlayerIsMonetized = checkPlayerIsMonetized || (!isPlayerMonetized && oneTimeOfferRef.HasMonetized == MonetizationType.No);

						if (!checkPlayerIsMonetized)
							continue;
					}

					bool missionResultIsCorrect = false;
					missionResultIsCorrect = missionResultIsCorrect || oneTimeOfferRef.MissionResultTypes.Contains(MissionResultType.Any);
					missionResultIsCorrect = missionResultIsCorrect || (isMissionComplete && oneTimeOfferRef.MissionResultTypes.Contains(MissionResultType.Win));
					missionResultIsCorrect = missionResultIsCorrect || (!isMissionComplete && oneTimeOfferRef.MissionResultTypes.Contains(MissionResultType.LoseAny));
					if (!missionResultIsCorrect)
					{
						// Reached only when no general result type matched; the specific loss
						// cause stored by FinishMission decides, and any other cause leaves the
						// offer rejected.
						switch (result)
						{
							case ObjectiveResult.Forfeit:
								missionResultIsCorrect = oneTimeOfferRef.MissionResultTypes.Contains(MissionResultType.LoseForfeit);
								break;
							case ObjectiveResult.PlayerDied:
								missionResultIsCorrect = oneTimeOfferRef.MissionResultTypes.Contains(MissionResultType.LoseDeath);
								break;
							case ObjectiveResult.TimerExpired:
							case ObjectiveResult.BombExploded:
								missionResultIsCorrect = oneTimeOfferRef.MissionResultTypes.Contains(MissionResultType.LoseTime);
								break;
						}
					}

					if (!missionResultIsCorrect)
						continue;

					// The Some checks pass on a null or empty list or on at least one match; the
					// All checks pass on null or when every listed weapon matches the required
					// ownership.
					if (!CheckWeaponsOwnershipSome(true, oneTimeOfferRef.Get_owns_guns_some()))
						continue;
					if (!CheckWeaponsOwnershipAll(true, oneTimeOfferRef.Get_owns_guns_all()))
						continue;
					if (!CheckWeaponsOwnershipSome(false, oneTimeOfferRef.Get_not_owns_guns_some()))
						continue;
					if (!CheckWeaponsOwnershipAll(false, oneTimeOfferRef.Get_not_owns_guns_all()))
						continue;

					StoreItemRef itemRef = reference.Get<StoreItemRef>(oneTimeOfferRef.Get_store_item_id());
					// The dialog opens only when the store item exists and its item can still be
					// added; packs and single items use different dialogs.
					if ((itemRef != null) && (rules.CanBeAdded(itemRef.Get_item_id())))
					{
						Env.gameAnalytics.ECO__ITEM_RECOMMENDED(itemRef);
						if (itemRef is ItemPackRef)
						{
							OneTimeOfferDialogPack.Create(oneTimeOfferRef);
						}
						else
						{
							OneTimeOfferDialogItem.Create(oneTimeOfferRef, lastPlayedMission.mission_type == MissionType.trial);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false, meaning visible, only while the promo is active and the chapter's unlock
		/// store item exists and is not hidden; every other case returns true.
		/// </summary>
		public bool IsChapterEarlyUnlockHidden(ChapterRef chapter)
		{
			if (rules.IsPromoEarlyUnlockActive(Env.serverTime.UtcNow, chapter))
			{
				var id = chapter.Get_unlock_store_item_id();
				if (!string.IsNullOrEmpty(id))
				{
					var storeItemRef = reference.Find<StoreItemRef>(id);
					if (storeItemRef != null)
					{
						return IsHiddenInStore(storeItemRef);
					}
				}
			}
			return true;
		}

		public void TryToShowPresentationEarlyUnlockPopup()
		{
			if (TutorialProps.EarlyUnlockPromotionLocked || !ScreensManager.Exists())
				return;

			List<ChapterRef> chapters = reference.GetAll<ChapterRef>();
			foreach (ChapterRef chapter in chapters)
			{
				if (!IsChapterEarlyUnlockHidden(chapter))
				{
					// Each chapter's popup is shown once: the stored value defaults to 1 and is
					// set to 0 right after the dialog is created.
					if (PlayerPrefs.GetInt(EARLY_UNLOCK_PREFIX + chapter.id, 1) > 0)
					{
						var chapterItemId = chapter.Get_unlock_store_item_id();
						if (!string.IsNullOrEmpty(chapterItemId))
						{
							Env.gameAnalytics.ECO__ITEM_RECOMMENDED(reference.Get<StoreItemRef>(chapterItemId));
							EarlyUnlockDialog.Create(chapter, null, true);
							PlayerPrefs.SetInt(EARLY_UNLOCK_PREFIX + chapter.id, 0);
						}
					}
				}
			}
		}

		public void TryToShowLostDronesPopup()
		{
			if (!ScreensManager.Exists())
				return;

			// Prevents stacking a second dialog while one is already open.
			if (LostDronesDialog.IsShowing)
				return;

			if (rules.gameState.LostDronesRebateTC > 0)
			{
				LostDronesDialog.Create(rules.gameState.LostDronesCount, rules.gameState.LostDronesRebateTC);
			}
		}

		public void ConsumeLostDronesRebate()
		{
			// The command goes out with an empty callback and the local rebate is consumed at
			// once, without waiting for the server.
			Env.cgs.SendCmd_consumeLostDronesRebate(new Cmd_consumeLostDronesRebate.Request.Parameters(), 
				(r) => { });

			rules.ConsumeLostDronesRebate();
		}

		/// <summary>
		/// Runs the action only when Env.Online is set; otherwise shows a localized warning and the
		/// action is dropped.
		/// </summary>
		public void CheckConnectionAndInvoke(Action action)
		{
			if (Env.Online)
			{
				LangUtils.InvokeEvent(action);
			}
			else
			{
				string title = Zenmetor.Localization.Strings.GetString("LID_WARNING");
				string message = Zenmetor.Localization.Strings.GetString("LID_CHECK_YOUR_CONNECTION");

				StandardDialog.CreateOK(title, message, null);
			}
		}

		/// <summary>
		/// Every listed weapon must match the owns flag; a null or empty list passes.
		/// </summary>
		private bool CheckWeaponsOwnershipAll(bool owns, List<string> ids)
		{
			if (ids == null)
				return true;
			
			foreach (string id in ids)
			{
				if (rules.gameState.Inventory.HasWeapon(id) != owns)
					return false;
			}
			return true;
		}

		/// <summary>
		/// One listed weapon matching the owns flag is enough; a null or empty list passes.
		/// </summary>
		private bool CheckWeaponsOwnershipSome(bool owns, List<string> ids)
		{
			if ((ids == null) || (ids.Count == 0))
				return true;

			foreach (string id in ids)
			{
				if (rules.gameState.Inventory.HasWeapon(id) == owns)
					return true;
			}
			return false;
		}
		#endregion

		#region Story dialog
		public StoryDialog TryToShowStoryDialog(string missionId, StoryDialogRef.Placement placement)
		{
			// Uses the first dialog in reference order that matches both the mission and the
			// placement.
			var dialog = reference.GetAll<StoryDialogRef>().Find(s => s.mission == missionId && s.placement == placement);

			if (dialog != null)
			{
				if(placement == StoryDialogRef.Placement.AfterMission)
				{
					// An AfterMission dialog is not repeated while its mission is the last one
					// remembered; showing one for another mission replaces the remembered id.
					if (PlayerPrefs.GetString("last_story_dialog_mission_id", string.Empty) == missionId)
					{
						return null;
					}
					PlayerPrefs.SetString("last_story_dialog_mission_id", missionId);
				}
				return StoryDialog.Create(dialog);
			}
			return null;
		}
		#endregion

		#region CrossPromo

		/// <summary>
		/// The early return keeps the saved offer id for a later call; once past it, the id is
		/// cleared whether the dialog opened, failed or threw, so each saved offer is tried only
		/// once.
		/// </summary>
		public void TryToShowCVAOffer()
		{
			if (!ScreensManager.Exists() || TutorialProps.DroneTutorialInProgress)
				return;

			string offerId = PlayerPrefs.GetString(CVA_OFFER_ID);
			try
			{
				if (!string.IsNullOrEmpty(offerId))
				{
					ADebug.Log("DDD: Play.TryToShowCVAOffer -> " + offerId);
					CVAOfferRef offerRef = reference.Find<CVAOfferRef>(offerId);
					if (offerRef != null && AAds_Wrapper.Instance.IsCVAVideoAvailable())
					{
						CVAOfferDialog.Create(offerRef, CVAOfferDialog.DialogType.WATCH);
					}
					else
					{
						ADebug.LogError("DDD: CVA offer not found.");
					}
				}
			}
			catch (Exception e)
			{
				ADebug.LogError("DDD: Play.TryToShowCVAOffer -> " + e);
			}
			PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
		}

		public void SaveDoubleRewardCVAMission(string missionId)
		{
			Env.cgs.SendCmd_saveDoubleCVAMission(new Cmd_saveDoubleCVAMission.Request.Parameters()
			{
				finishedMissionId = missionId
			}, s => 
			{
				// Currency is rechecked only when rules reports that the double reward was saved.
				if (rules.SaveDoubleRewardCVAMission(missionId, Env.serverTime.UtcNow))
				{
					Env.CheckCurrency();
				}
			}
			);
		}

		#endregion

		#region Mission API

		public void TryToBuy(StoreItemRef item, CountableItem.Type currency, int price, Action<StoreItemRef, CountableItem.Type, int> buy)
		{
			// Adapts a three-argument buy callback to the full overload, with conversion disabled
			// and no failure callback.
			TryToBuy(item, currency, price, false, (i, c, p, b) => buy(i, c, p), null, false);
		}

		public void TryToBuy(StoreItemRef item, CountableItem.Type currency, int price, bool askForConversion, Action<StoreItemRef, CountableItem.Type, int, bool> buy)
		{
			TryToBuy(item, currency, price, askForConversion, buy, null, false);
		}

		public void TryToBuy(StoreItemRef item, 
			CountableItem.Type currency, 
			int price, 
			bool askForConversion, 
			Action<StoreItemRef, CountableItem.Type, int, bool> buy,
			Action onFail, 
			bool findingOpponent)
		{
			// With enough currency, buy runs immediately with the conversion flag false.
			if (rules.HasEnoughCurrency(currency, price))
			{
				LangUtils.InvokeEvent(buy, item, currency, price, false);
			}
			else
			{
				int lackOfCurrency = rules.GetLackOfCurrency(currency, price);
				// Conversion is offered only when the caller allows it and rules can convert the
				// missing amount; on acceptance buy still receives the full price, with the
				// conversion flag true.
				if (askForConversion && rules.IsConversionToHCAvailable(currency, lackOfCurrency))
				{
					int priceForConversion = rules.GetConvertedHCPrice(currency, lackOfCurrency);
					ShowCurrencyConvertDialog(currency, lackOfCurrency, priceForConversion, findingOpponent, (ok) =>
					{
						if (ok) LangUtils.InvokeEvent(buy, item, currency, price, true);
						else
						{
							LangUtils.InvokeEvent(onFail);
							GameMessenger.Get<MessageBuyOperationFailed>().Send();
						}
					});
				}
				else
				{
					// Without the option to convert, failure is reported before the insufficiency
					// dialog is shown.
					LangUtils.InvokeEvent(onFail);
					GameMessenger.Get<MessageBuyOperationFailed>().Send();
					ShowInsufficiencyOf(currency, findingOpponent);
				}
			}
		}

		/// <summary>
		/// tc shortages open their own dialog; every other currency opens the bank, and hc also
		/// notifies the insufficient funds service.
		/// </summary>
		public void ShowInsufficiencyOf(CountableItem.Type currency, bool findingOpponent = false)
		{
			if (currency == CountableItem.Type.tc)
			{
				NotEnoughTCDialog.Create(findingOpponent);
			}
			else
			{
				TopBoard.OpenBank();
				if (currency == CountableItem.Type.hc)
				{
					Env.playhaven.InsufficientFundsHC();
				}
			}
		}

		public void ShowCurrencyConvertDialog(CountableItem.Type currency, int count, int hcPrice, bool findingOpponent, Action<bool> onClose)
		{
			CurrencyConversionDialog.Create(currency, count, hcPrice, findingOpponent, onClose);
		}

		#endregion

		#region Details API
		public string GetLocalizedName(StoreItemRef item)
		{
			return Strings.GetString(item.Get_lid());
		}

		public string GetWeaponTypeIconPath(WeaponType type)
		{
			// The path ends with the enum member's name, so each WeaponType value needs an icon
			// resource of that name.
			return "GUI/Menu/Prefabs/WeaponTypeIcons/" + type.ToString();
		}

		public StoreItemRef GetStoreItemFor(EntityRef entityRef)
		{
			// Returns the first store item in reference order whose item id matches, or null when
			// none does.
			return reference.GetAll<StoreItemRef>().Find(i => i.Get_item_id() == entityRef.id);
		}

		public string GetWeaponTypeLid(WeaponType type)
		{
			var weaponTypeRefs = reference.GetAll<PlayerWeaponTypeRef>();
			var weaponTypeRef = weaponTypeRefs.Find(typeRef => (typeRef.weapon_type == type));
			return weaponTypeRef.lid;
		}

		public int GetArmorRemainingHits(ArmorRef armorRef)
		{
			// Subtracts the floored suffered damage from durability; example: durability 10 and
			// damage 3.7 leave 7. Armor not in the inventory reports full durability.
			int remainingHits = armorRef.durability;
			var armorData = rules.gameState.Inventory.GetArmor(armorRef.id);
			if (armorData != null)
			{
				remainingHits -= Mathf.FloorToInt(armorData.SufferedDamage);
			}
			return remainingHits;
		}

		/// <summary>
		/// Returns 0 when no level entry exists, which GetLevelProgress treats as the end of the
		/// level table.
		/// </summary>
		public int GetLevelExp(int level)
		{
			var playerLevelRef = PlayRules.GetPlayerLevelRef(reference, level);
			if (playerLevelRef == null)
				return 0;
			return playerLevelRef.level_experience;
		}

		public float GetLevelProgress()
		{
			var playerExp = rules.GetPlayerExp();

			var playerLevel = rules.GetPlayerLevel();

			var levelExp = GetLevelExp(playerLevel);

			var nextLevelExp = GetLevelExp(playerLevel + 1);

			// When no next level entry exists, progress is reported as full.
			if (nextLevelExp == 0)
				return 1;

			// Example: level start 100, next level 250 and player exp 175 give 75 / 150 = 0.5.
			return (float)(playerExp - levelExp) / (nextLevelExp - levelExp);
		}

		public int CompareItemsByOrder(StoreItemRef item1, StoreItemRef item2)
		{
			// Usable as a Comparison for List.Sort; orders ascending by the store item's order
			// value.
			return item1.Get_order().CompareTo(item2.Get_order());
		}

		public int CompareIAPsByItemOrder(IAPRef iap1, IAPRef iap2)
		{
			var item1 = Env.play.reference.Get<StoreItemRef>(iap1.Get_store_item_id());
			var item2 = Env.play.reference.Get<StoreItemRef>(iap2.Get_store_item_id());
			return CompareItemsByOrder(item1, item2);
		}
		#endregion

		#region Access API
		/// <summary>
		/// Applies the purchase to rules at once and sends the command with an empty callback; the
		/// buy methods below that send commands with empty callbacks follow the same pattern.
		/// </summary>
		public void BuyArmor(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
		{
			rules.ConsumeCurrency(item, currency, price, withConversion);
			rules.AddBoughtArmor(item);
			Env.cgs.SendCmd_buyArmor(new Cmd_buyArmor.Request.Parameters
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s =>
			{
			});
		}

		public void BuyWeapon(StoreItemRef store, CountableItem.Type currency, int price, bool withConversion)
		{
			rules.ConsumeCurrency(store, currency, price, withConversion);
			rules.AddBoughtWeapon(store);
			Env.cgs.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s =>
			{
			});
		}

		public BaseDescriptor GetEquippedBaseDescriptor()
		{
			string roomSetId = rules.gameState.Inventory.GetBaseRoomSet();
			string unitSetId = rules.gameState.Inventory.GetEquippedBaseUnitSet();
			List<string> upgradeIds = rules.gameState.Inventory.GetBaseUpgrades();
			// Resolves the owned base upgrade ids into refs for the equipped unit set before
			// building the descriptor.
			List<BaseUpgradeRef> upgradeRefs = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(reference, upgradeIds, unitSetId);
			return new BaseDescriptor(roomSetId, unitSetId, upgradeRefs);
		}

		public void BuyBaseUnitSet(StoreItemRef store, CountableItem.Type currency, int price, bool withConversion)
		{
			rules.ConsumeCurrency(store, currency, price, withConversion);
			rules.AddBoughtBaseUnitSet(store);
			Env.cgs.SendCmd_buyBaseUnitSet(new Cmd_buyBaseUnitSet.Request.Parameters
			{
				itemId = store.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s =>
			{
			});
		}

		public void BuyCountable(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
		{
			rules.ConsumeCurrency(item, currency, price, withConversion);
			rules.AddBoughtCountable(item);
			Env.cgs.SendCmd_buyCountable(new Cmd_buyCountable.Request.Parameters
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s =>
			{
			});
		}

		public void BuyRegionUnlock(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
		{
			rules.ConsumeCurrency(item, currency, price, withConversion);
			rules.BuyEarlyUnlock(item);
			Env.cgs.SendCmd_buyRegionUnlock(new Cmd_buyRegionUnlock.Request.Parameters
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s =>
			{
			});
		}

		public void RewardItem(StoreItemRef item, CountableItem.Type currency, int price = 0, bool withConversion = false)
		{
			string itemId = item.Get_item_id();
			// The price argument is replaced by the item's price_SC before the command is sent, so
			// the value a caller passes has no effect.
			price = item.price_SC;
			rules.RewardItem(item);
			GameMessenger.Get<MessageCountableAmountChanged>().Send(itemId, rules.gameState.Inventory.GetCountableItemCount(itemId));

			Env.cgs.SendCmd_buyCountable(new Cmd_buyCountable.Request.Parameters
			{
				itemId = item.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s =>
			{
			});
		}

		/// <summary>
		/// Currency is consumed locally before the flush, but the upgrade itself is applied only
		/// after the server reply, using server time.
		/// </summary>
		public void BuyWeaponUpgrade(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action finishBuyProcedure)
		{
			DialogWait.ShowModal();

			//Analytics events for upgrade start
			WatchdogItem watchdogItem = Env.watchdog.GetItem(item.id);
			// Analytics start a timed upgrade only when the item has no running watchdog and can
			// still be added; an existing watchdog means the purchase speeds one up.
			if (watchdogItem == null && rules.CanBeAdded(item.Get_item_id()))
			{
				Analytics.Calculator.BeginUpgradeWithTimer(true);
			}
			if (watchdogItem != null)
			{
				Analytics.Calculator.SetSpeedUpgrade(item);
			}

			rules.ConsumeCurrency(item, currency, price, withConversion);

			Env.netflow.FlushOperationsQueue(() =>
			{
				Env.cgs.SendCmd_buyWeaponUpgrade(new Cmd_buyWeaponUpgrade.Request.Parameters
				{
					itemId = item.id,
					currencyType = currency,
					currencyAmount = price,
					withConversion = withConversion
				}, s =>
				{
					Env.serverTime.UpdateServerTime(s.serverTime);
					DialogWait.HideModal();

					//Analytics event for upgrade end
					if ((item.Get_timer() <= 0f) || (currency == CountableItem.Type.hc))
					{
						Analytics.Calculator.EndUpgradeWithTimer(true, true);
					}

					rules.BuyWeaponUpgrade(item, currency, Env.serverTime.UtcNow);

					// Timed upgrades not paid in hc are recorded in PlayerPrefs; otherwise the
					// recorded list is pruned of upgrades that are now owned.
					if (item.Get_timer() > 0 && currency != CountableItem.Type.hc)
					{
						AddUpgradeWithTimer(item.id);
					}
					else
					{
						UpdateUpgradesStartedWithTimer();
					}

					Env.gameAnalytics.ECO__ITEM_SOURCE(item);

					if (finishBuyProcedure != null)
					{
						finishBuyProcedure();
					}

					Env.netflow.EnableAutoResolver();
				});
			});
		}

		public void BuyItemPack(ItemPackRef itemPack, CountableItem.Type currency, int price, bool withConversion)
		{
			rules.ConsumeCurrency(itemPack, currency, price, withConversion);
			rules.AddBoughtItemPack(itemPack);
			Env.cgs.SendCmd_buyItemPack(new Cmd_buyItemPack.Request.Parameters
			{
				itemId = itemPack.id,
				currencyType = currency,
				currencyAmount = price,
				withConversion = withConversion
			}, s =>
			{
			});
		}

		public void CraftItem(StoreItemRef item)
		{
			rules.Craft(item);
			Env.cgs.SendCmd_craftItem(new Cmd_craftItem.Request.Parameters
			{
				itemId = item.id
			}, s =>
			{
			});
		}

		public int GetSumIngedientsCount(CraftRecipeRef recipe)
		{
			return recipe.ingredients.Select(i => i.amount).Sum();
		}

		public int GetAvailableIngredientsCount(CraftRecipeRef recipe)
		{
			var inv = rules.gameState.Inventory;
			return recipe.ingredients.Select(i => inv.GetCountableItemCount(i.craftPartId)).Sum();
		}

		public IEnumerable<DropRef> GetPossibleDropForMission(MissionRef mission)
		{
			if (!rules.IsDropAvailable())
				return new List<DropRef>();

			string dropGroup = mission.Get_dropGroup_id();
			return reference.GetAll<DropRef>()
				.Where(d => d.Get_enabled() 
					&& d.Get_dropGroup() == dropGroup 
					&& d.storeItem != null 
					&& rules.CanBeAdded(d.storeItem.Get_item_id()));
		}

		public PlayerWeaponRef GetRelatedWeapon(StoreItemRef storeItem)
		{
			var entityRef = storeItem.item;

			if (entityRef is PlayerWeaponRef)
				return entityRef as PlayerWeaponRef;

			if (entityRef is CraftPartRef)
				return (entityRef as CraftPartRef).linkedStoreItems.Select(s => s.item)
					.FirstOrDefault(i => i is PlayerWeaponRef) as PlayerWeaponRef;

			return null;
		}

		public StoreItemRef GetStoreItemWithNeededPart(CraftRecipeRef recipe)
		{
			var inv = rules.gameState.Inventory;

			var ingredient = recipe.ingredients.FirstOrDefault(i => inv.GetCountableItemCount(i.craftPartId) < i.amount);
			if (ingredient != null)
			{
				return reference.GetAll<StoreItemRef>().FirstOrDefault(s => s.item.id == ingredient.craftPartId);
			}
			return null;
		}

		/// <summary>
		/// Reads the store item and upgrade before telling rules to finish, so analytics see the
		/// state from before completion.
		/// </summary>
		public void FinishWatchdogForItem(WatchdogItem item)
		{
			var storeItemRef = reference.Find<StoreItemRef>(item.Id);
			UpgradeRef entityRef = null;
			if (storeItemRef != null)
			{
				entityRef = reference.Find<UpgradeRef>(storeItemRef.Get_item_id());
				if (entityRef != null)
				{
					bool speedUp = Env.realTime.SinceStartup > storeItemRef.Get_timer();
					Analytics.Calculator.EndUpgradeWithTimer(entityRef is WeaponUpgradeRef, speedUp);
				}
			}

			rules.FinishWatchdogForItem(item);

			// Finished weapon upgrades are announced by message, while base upgrades refresh the
			// supply collector's base descriptor.
			if (entityRef != null)
			{
				if (entityRef is WeaponUpgradeRef)
					GameMessenger.Get<MessageWeaponUpgradeBought>().Send(entityRef as WeaponUpgradeRef);
				else if(entityRef is BaseUpgradeRef)
					Env.supplyCollector.UpdateBaseDescriptor();
			}
		}

		public void EquipItem(string item_id)
		{
			rules.EquipItem(item_id);
			Env.cgs.SendCmd_equipItem(new Cmd_equipItem.Request.Parameters
			{
				itemId = item_id
			}, s =>
			{
			});
		}

		public void UnequipDrone(string item_id)
		{
			rules.UnequipDrone(item_id);
			Env.cgs.SendCmd_unequipDrone(new Cmd_unequipDrone.Request.Parameters
			{
				itemId = item_id
			}, s =>
			{
			});
		}

		/// <summary>
		/// True from the moment CollectSupply is called until the server replies, including while
		/// the queue is flushing.
		/// </summary>
		public bool collectingSupplyInProcess { get; private set; }
		public void CollectSupply(Action<int> onCollect)
		{
			DialogWait.ShowModal();
			collectingSupplyInProcess = true;
			Env.netflow.FlushOperationsQueue(() =>
			{
				Env.supplyCollector.PauseServiceOnWaitingCollect();
				Env.cgs.SendCmd_collectSupply(new Cmd_collectSupply.Request.Parameters(), s =>
				{
					collectingSupplyInProcess = false;
					DialogWait.HideModal();

					// The server's vault value replaces the local tc amount by adding the
					// difference; example: local 120 and vault 150 add 30. A negative difference
					// is applied too, but the callback receives max(change, 0).
					int change = s.vaultResultValue - rules.gameState.Inventory.ThirdCurrency;
					rules.AddCurrency(change, CountableItem.Type.tc, CurrencySource.SUPPLY);

					LoggerSingleton<GlobalLogger>.Warn(
						"Collect Supply. Supply result count from responce = " + s.supplyResultValue + 
						" Vault result count = " + s.vaultResultValue + " Collected count = " + change);

					rules.gameState.PlayerData.SupplyCount = s.supplyResultValue;
					rules.gameState.PlayerData.LastTimeOfCollectSupply = s.lastTimeOfCollectSupply;
					Env.supplyCollector.Collect();
					Env.netflow.EnableAutoResolver();
					LangUtils.InvokeEvent(onCollect, Mathf.Max(change, 0));
				});
			});
		}

		/// <summary>
		/// Same flow as BuyWeaponUpgrade, with base upgrade analytics and rules.BuyBaseUpgrade.
		/// </summary>
		public void BuyBaseUpgrade(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action finishBuyProcedure)
		{
			DialogWait.ShowModal();
			//Analytics events for Base upgrade begin
			WatchdogItem watchdogItem = Env.watchdog.GetItem(item.id);
			if (watchdogItem == null && rules.CanBeAdded(item.Get_item_id()))
			{
				Analytics.Calculator.BeginUpgradeWithTimer(false);
			}
			if (watchdogItem != null)
			{
				Analytics.Calculator.SetSpeedUpgrade(item);
			}

			rules.ConsumeCurrency(item, currency, price, withConversion);

			Env.netflow.FlushOperationsQueue(()=>
			{
				Env.cgs.SendCmd_buyBaseUpgrade(new Cmd_buyBaseUpgrade.Request.Parameters
				{
					itemId = item.id,
					currencyType = currency,
					currencyAmount = price,
					withConversion = withConversion
				}, s =>
				{
					Env.serverTime.UpdateServerTime(s.serverTime);
					DialogWait.HideModal();

					//Analytics event for base upgrade end
					if ((item.Get_timer() <= 0f) || (currency == CountableItem.Type.hc))
					{
						Analytics.Calculator.EndUpgradeWithTimer(false, true);
					}

					rules.BuyBaseUpgrade(item, currency, Env.serverTime.UtcNow);
					if (item.Get_timer() > 0 && currency != CountableItem.Type.hc)
					{
						AddUpgradeWithTimer(item.id);
					}
					else
					{
						UpdateUpgradesStartedWithTimer();
					}												

					Env.gameAnalytics.ECO__ITEM_SOURCE(item);

					if (finishBuyProcedure != null)
					{
						finishBuyProcedure();
					}

					Env.netflow.EnableAutoResolver();
				});
			});
		}

		/// <summary>
		/// Currency and source analytics are handled before the flush; the box contents come from
		/// the server reply.
		/// </summary>
		public void BuyAndOpenMysteryBox(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action<List<KeyValuePair<string, Action>>> onComplete)
		{
			DialogWait.ShowModal();

			rules.ConsumeCurrency(item, currency, price, withConversion);

			Env.gameAnalytics.ECO__ITEM_SOURCE(item);

			Env.netflow.FlushOperationsQueue(() =>
			{
				Env.cgs.SendCmd_buyAndOpenMysteryBox(new Cmd_buyAndOpenMysteryBox.Request.Parameters
				{
					itemId = item.id,
					currencyType = currency,
					currencyAmount = price,
					withConversion = withConversion
				}, s =>
				{
					DialogWait.HideModal();

					var dropRewards = new List<KeyValuePair<string, Action>>();

					foreach (var itemId in s.droppedItems)
					{
						Debug.LogWarning(itemId);
						var rewardItem = reference.Get<StoreItemRef>(itemId);
						// Rewards are not granted here: each dropped id is paired with an action
						// that grants it, and the onComplete receiver decides when to run them.
						Action onCloseAction = new Action(() =>
						{
							rules.GiveRewardForMysteryBox(rewardItem.id);
						});
						dropRewards.Add(new KeyValuePair<string, Action>(itemId, onCloseAction));
					}

					LangUtils.InvokeEvent(onComplete, dropRewards);

					Env.netflow.EnableAutoResolver();
					Env.gameAnalytics.CUSTOM__MBOX_CONTENT(item.Get_item_id());
					foreach (var itemId in s.droppedItems)
					{
						var droppedItem = reference.Get<StoreItemRef>(itemId);
						Env.gameAnalytics.CUSTOM__DROP_CONTENT(item.Get_item_id(), droppedItem.Get_item_id());
						if (droppedItem != null && rules.CanBeAdded(droppedItem.Get_item_id()))
						{
							EntityRef droppedEntity = reference.Get<EntityRef>(droppedItem.Get_item_id());
							if (droppedEntity is CurrencyRef)
							{
								Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(droppedItem.Get_amount(), CountableItem.fromString(droppedEntity.id), CurrencySource.GAME);
							}
							else
							{
								Env.gameAnalytics.ECO__ITEM_SOURCE(droppedItem);
							}
						}
					}
				});
			});
		}
		#endregion

		#region Progression
		public bool AreAllUpgradesCompleted<T>() where T : UpgradeRef
		{
			// All returns true when the reference holds no upgrades of that type.
			return reference.GetAll<T>().All(u => rules.IsUpgradePurchaised(u.id));
		}

		public void SendDefenseBragMail(string text)
		{
			rules.ResetBragData();
			Env.cgs.SendCmd_sendDefenseBragMail(new Cmd_sendDefenseBragMail.Request.Parameters { text = text },
				s =>
				{
				});
		}

		public bool IsEnergyFull()
		{
			return rules.GetEnergy() == rules.GetMaxEnergy();
		}

		public bool IsMissionShown(string id)
		{
			return IsMissionShown(id, rules.gameState.PlayerData.CompletedMissions_02);
		}

		public bool IsMissionShown(string id, List<CompletedMissionData> completedMissions)
		{
			// A mission is shown when it is unlocked and either not yet completed or the current
			// mission of its set.
			return !rules.IsMissionLocked(id, completedMissions) && (!rules.IsMissionCompleted(id, completedMissions) || rules.IsMissionCurrentMissionInSet(id, completedMissions));
		}

		public bool IsChapterCompleted(ChapterRef chapter)
		{
			// A chapter counts as completed once its boss mission is completed; a chapter without
			// a boss mission never does.
			var boss = reference.GetAll<MissionRef>().Find(m => m.chapter_ref == chapter && m.mission_type == MissionType.boss);
			return boss != null ? rules.IsMissionCompleted(boss.id) : false;
		}

		public bool IsChapterBossFound(ChapterRef chapter)
		{
			var boss = reference.GetAll<MissionRef>().Find(m => m.chapter_ref == chapter && m.mission_type == MissionType.boss);
			return boss != null ? IsMissionShown(boss.id) : false;
		}

		public DateTime GetTimeWhenMissionResets(MissionRef mission)
		{
			var repeatable = rules.gameState.PlayerData.CompletedMissions_02
				.Find(d => d.Id == mission.id && d is CompletedRepeatableMissionData) as CompletedRepeatableMissionData;

			if (repeatable != null && mission.reset_timer > 0)
			{
				// Example: a reset_timer of 3600 gives the completion time plus one hour; missions
				// not completed as repeatable, or with no timer, return DateTime.MinValue.
				return repeatable.CompletionTime + new TimeSpan(0, 0, mission.reset_timer);
			}

			return DateTime.MinValue;
		}

		public void UnlockRepeatableMissionsSet(string storeItemId, CountableItem.Type currency, bool withConversion)
		{
			var storeItem = reference.Get<StoreItemRef>(storeItemId);
			var missionsSet = reference.Get<MissionsSetRef>(storeItem.item_id);
			// The price is recomputed by rules for the chosen currency rather than taken from the
			// caller.
			var price = rules.GetPrice(storeItem, currency);

			rules.ConsumeCurrency(storeItem, currency, price, withConversion);
			Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem);
			rules.UnlockRepeatableMissionsSet(missionsSet.id);

			Env.cgs.SendCmd_unlockRepeatableMissionsSet(new Cmd_unlockRepeatableMissionsSet.Request.Parameters
			{
				id = storeItem.id,
				price = price,
				currencyType = currency,
				withConversion = withConversion
			}, s =>
			{
			});
		}

		public void ConsumeEnergyItem(CountableItem.Type itemType)
		{
			rules.ConsumeEnergyItem(itemType);
			// Both the item count and the new energy are broadcast right after the local change,
			// before the command is sent.
			GameMessenger.Get<MessageCountableAmountChanged>().Send(CountableItem.id(itemType), rules.gameState.Inventory.GetCountableItemCount(CountableItem.id(itemType)));
			GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);

			Env.cgs.SendCmd_consumeEnergyItem(new Cmd_consumeEnergyItem.Request.Parameters
			{
				type = itemType
			}, s =>
			{
			});
		}

		public void SyncLeaderboards(Action<List<LeaderboardInfo>> onComplete)
		{
			Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response =>
			{
				Env.serverTime.UpdateServerTime(response.serverTime);
				// Leaderboard parameters are updated from the reply before onComplete receives the
				// active list.
				rules.UpdateLeaderboardsParams(response.activeLeaderboards, response.lastLeaderboardSync, response.currentEventBracketLeaderboardNameForSend);
				LangUtils.InvokeEvent(onComplete, response.activeLeaderboards);
			});
		}

		public string GetLeaderboardName()
		{
			foreach (string leaderboardName in rules.gameState.PlayerData.ActiveLeaderboards)
			{
				// Matches names whose text before the first underscore is exactly TopScoreVP, e.g.
				// TopScoreVP_A; returns an empty string when none match.
				string[] split = leaderboardName.Split('_');
				if (split[0] == "TopScoreVP")
				{					
					return leaderboardName;
				}
			}
			return string.Empty;
		}

		public void SetTutorialStep(TutorialData.Step tutorialStep)
		{
			PlayTutorial.SetStep(rules, tutorialStep);
			Env.SyncMailLeaderboards(() => { });
		}
		#endregion

		#region Achievements
		public void ProcessAchievement(AchievementRef.Type achievementType, string achievementData)
		{
			rules.ProcessAchievement(achievementType, achievementData);
			Env.cgs.SendCmd_processAchievement(new Cmd_processAchievement.Request.Parameters
			{
				type = achievementType,
				data = achievementData
			}, s =>
			{
			});
		}

		public void ResetAchievements()
		{
			rules.ResetAchievements();
			Env.cgs.SendCmd_resetAchievements(new Cmd_resetAchievements.Request.Parameters { }, s =>
			{
			});
		}
		#endregion

		#region Settings

		public void SetGameSettings(GameSettingsData data)
		{
			ApplyGameSettings(data);
			rules.SetGameSettings(data.MusicEnabled, data.SoundsEnabled, data.SensivityLevel, data.NotificationsEnabled, data.BraggingEnabled);

			Env.cgs.SendCmd_setGameSettings(new Cmd_setGameSettings.Request.Parameters
			{
				musicEnabled = data.MusicEnabled,
				soundsEnabled = data.SoundsEnabled,
				sensivityLevel = data.SensivityLevel,
				notificationsEnabled = data.NotificationsEnabled,
				braggingEnabled = data.BraggingEnabled
			}, s =>
			{
			});
		}

		public void OnRatedOrDeniedButtonPressed()
		{
			rules.OnRatedOrDeniedButtonPressed();
			Env.cgs.SendCmd_ratedOrDeniedButtonPressed(new Cmd_ratedOrDeniedButtonPressed.Request.Parameters { }, s =>
			{
			});
		}
		#endregion

		#region Nickname

		public void ChangeNickname(string nickname, Action<Cmd_changeNickname.Response> onResponse)
		{
			Env.cgs.SendCmd_changeNickname(new Cmd_changeNickname.Request.Parameters
			{
				nickname = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(nickname))
			},
			response =>
			{
				if (response.result == Cmd_changeNickname.Response.Code.OK)
				{
					rules.ChangeNickname(nickname);
				}
				LangUtils.InvokeEvent(onResponse, response);
			});
		}
		#endregion

		#region Currency

		public void CheckPartnerCurrency()
		{
			Env.cgs.SendCmd_checkPartnerCurrency(
				new Cmd_checkPartnerCurrency.Request.Parameters(),
				response =>
				{
					Env.serverTime.UpdateServerTime(response.serverTime);
				},
				this, true);
		}

		public void AddPartnerCurrencyFrom(IEnumerable<zenmetor.Telbeto.MailMessage> messages)
		{
			int amount = 0;
			var idsForMarkAsRead = new List<string>();
			int reportHCAmountForAnalytics = 0;
			foreach (var message in messages)
			{
				var message_body = Zenmetor.JSON.JSONCodec.Decode<CurrencyNotifyBody>(message.body);
				// Only unread messages add to the granted amount and get marked read, while
				// analytics count every message not yet registered whether read or not.
				if (!message.isRead)
				{
					idsForMarkAsRead.Add(message.id);
					amount += message_body.gainHc;
				}
				if (!Analytics.Calculator.IsKontagentAlreadyRegisterMail(message.id))
				{
					reportHCAmountForAnalytics += message_body.gainHc;
					Analytics.Calculator.RegisterMail(message.id);
				}
			}
			Env.gameAnalytics.AD__AD_CONVERSION(reportHCAmountForAnalytics);

			rules.AddCurrency(amount, CountableItem.Type.hc, CurrencySource.VIDEOADS, false);
			Env.mail.MarkMailAsReadCGS(idsForMarkAsRead);
			// The dialog is created even when the summed amount is 0.
			HardCurrencyDialog.Create(amount, () =>
			{
			});
		}

		public void AddRewardFrom(IEnumerable<zenmetor.Telbeto.MailMessage> messages)
		{
			// While a CVA wait dialog is open nothing is processed or marked read, so the messages
			// remain for a later call.
			var activeCVADialog = CVAOfferDialog.GetActiveWaitDialog();
			if (activeCVADialog != null)
			{
				return;
			}

			var idsForMarkAsRead = new List<string>();

			foreach (var message in messages)
			{
				if (!message.isRead)
				{
					idsForMarkAsRead.Add(message.id);
				}
				var alreadyRegistered = Analytics.Calculator.IsKontagentAlreadyRegisterMail(message.id);
				if (!alreadyRegistered)
				{
					Analytics.Calculator.RegisterMail(message.id);
				}

				// Only messages with the CVAOffer subject are decoded; other messages are just
				// marked read and registered.
				if(message.subject == "CVAOffer")
				{
					var message_body = Zenmetor.JSON.JSONCodec.Decode<CVAOfferNotifyBody>(message.body);
					ProcessCVAOffers(message_body, alreadyRegistered,message.isRead);
				}
			}

			Env.mail.MarkMailAsReadCGS(idsForMarkAsRead);
		}

		private void ProcessCVAOffers(CVAOfferNotifyBody message_body, bool analyticRegisteredMail, bool isRead)
		{
			for (int i = 0; i < message_body.offersIds.Count; i++)
			{
				CVAOfferRef offer = reference.Find<CVAOfferRef>(message_body.offersIds[i]);
				if (offer != null)
				{
					// For mission double reward offers, rewardItemId on the shared reference
					// object is overwritten with the win reward of the last saved mission.
					if (offer.eventType == CVAOfferRef.EventType.MissionDoubleReward && rules.gameState.doubleRewardCVAMissions.Count > 0)
					{
						var missionId = rules.gameState.doubleRewardCVAMissions[rules.gameState.doubleRewardCVAMissions.Count - 1];
						MissionRef missionRef = reference.Find<MissionRef>(missionId);
						if (missionRef != null)
						{
							offer.rewardItemId = missionRef.reward_id_win;
						}
					}

					if (!string.IsNullOrEmpty(offer.rewardItemId))
					{
						CVAOfferDialog.Create(offer, CVAOfferDialog.DialogType.REWARD);
					}
				}

				if (!analyticRegisteredMail)
				{
					Env.gameAnalytics.AD__AD_CONVERSION(offer);
				}

				//Get offer reward only if message is not yet read
				if (!isRead)
				{
					rules.GetCVAOfferReward(message_body.offersIds[i], Env.serverTime.UtcNow);
				}
			}
		}
		#endregion

		#region PVP Events
		public void PVPEventFinished(PVPEventFinishedBody body, string mailID)
		{
			// Regular events pass an empty bracket id into the shared overload.
			PVPEventFinished(body.leaderboard, string.Empty, body.leaderboardRank, mailID);
		}

		public void PVPBracketEventFinished(PVPBracketEventFinishedBody body, string mailID)
		{
			PVPEventFinished(body.leaderboard, body.bracketId, body.leaderboardRank, mailID);
		}

		public void PVPEventFinished(string eventId, string bracketId, long rank, string mailID)
		{
			PVPEventRef eventRef = reference.Find<PVPEventRef>(eventId);
			// Reward handling waits until the mail is marked read; the player is then restarted
			// and reinitialized from the updated game state.
			Env.mail.MarkMailAsReadCGS(mailID, () =>
			{
				if (eventRef != null)
				{
					Analytics.Calculator.FinishPVPEvent(eventId);
					var reward = rules.PVPEventFinished(rank, eventId, bracketId, Env.serverTime.UtcNow);
					Env.player.Restart();
					Env.player.Init(reference, rules.gameState);
					if (reward != null)
					{
						PVPEventRewardDialog.CreatePopupsForReward(reward, rank);
					}
				}
				else
				{
					LoggerSingleton<AppLogger>.Critical(string.Format("We can't find event ref by id = {0}, so finish this event without reward!", eventId));
				}
			});
		}

		public void PVPEventLostDuel(PVPEventLostDuelBody body, string mailID)
		{
			string eventName = body.eventName;

			// Picks the current regular event or the current bracket event by name; a mail for any
			// other event is only marked read.
			if (String.Equals(eventName, rules.gameState.PlayerData.CurrentEventName))
			{
				PVPEventRef eventRef = reference.Find<PVPEventRef>(eventName);
				Assertion.Check(eventRef != null && eventRef.eventType == PVPEventRef.EventType.PVPEvent);

				Env.mail.MarkAsReadTelbeTo(mailID, () =>
				{
					int newAP = rules.gameState.AP;
					// Scores one point below the current AP up to the current AP, so only rewards
					// reached by that last point are shown.
					List<PVPEventRewardRef> rewards = rules.GetCurrentEventScoreReward(newAP - 1, newAP);
					foreach (PVPEventRewardRef reward in rewards)
					{
						PVPEventRewardDialog.CreatePopupsForReward(reward);
					}
				});
			}
			else if (String.Equals(eventName, rules.gameState.PlayerData.CurrentBracketEventName))
			{
				PVPEventRef eventRef = reference.Find<PVPEventRef>(eventName);
				Assertion.Check(eventRef != null && eventRef.eventType == PVPEventRef.EventType.PVPBracketEvent);

				Env.mail.MarkAsReadTelbeTo(mailID, () =>
				{
					int newBP = rules.gameState.bracketEventPoints;
					// Bracket rewards are checked only while the points are above 0.
					if (newBP > 0)
					{
						List<PVPEventRewardRef> rewards = rules.GetCurrentBracketEventScoreReward(newBP - 1, newBP);
						foreach (PVPEventRewardRef reward in rewards)
						{
							PVPEventRewardDialog.CreatePopupsForReward(reward);
						}
					}
				});
			}
			else
			{
				zenmetor.Telbeto.Telbeto.Instance.MarkMailAsRead(mailID, s => { }, TelbetoMailTimeout);
			}
		}
		#endregion

		public IEnumerable<OptionalAssetRef> GetAvailableOptionalAssetsByTag(string tag)
		{
			return reference.GetAll<OptionalAssetRef>().Where(a => a.tag == tag && IsOptionalAssetAvailable(a));
		}

		public bool HasAvailableOptionalAssetsByTag(string tag)
		{
			return reference.GetAll<OptionalAssetRef>().Any(a => a.tag == tag && IsOptionalAssetAvailable(a));
		}

		public bool IsOptionalAssetAvailable(OptionalAssetRef optionalAsset)
		{
			// Without asset bundles, or for an asset with no pack id, every asset counts as
			// available.
			if (Env.props.UseAssetBundles && !string.IsNullOrEmpty(optionalAsset.pack_id))
			{
				return Env.dlc.dlc.GetPackStatus(optionalAsset.pack_id) == AssetBundlePack.Status.UpToDate;
			}

			return true;
		}

		public string GetPVPWalledGardenBotName(PVPWalledGardenBotRef bot)
		{
			// Picks a stable name for each player; example: seed -7 with 3 names gives 7 % 3 = 1.
			return bot.names[Mathf.Abs(PlayerUniqueSeed) % bot.names.Count];
		}

		public static int PlayerUniqueSeed
		{
			get 
			{
				// Online play hashes the player id and offline play hashes the device identifier.
				return Env.props.Online ? zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId.GetHashCode() : SystemInfo.deviceUniqueIdentifier.GetHashCode();
			}
		}

		#region Drone

		public void CompleteDroneTutorial()
		{
		    Env.cgs.SendCmd_completeDroneTutorial(new Cmd_completeDroneTutorial.Request.Parameters(),
		        response =>
		        {
		            // The tutorial is completed locally only after the server confirms, and the
		            // tutorial service is updated afterwards.
		            rules.CompleteDroneTutorial();
					Env.UpdateDroneTutorialService();
		        });
		}
		#endregion
		
		#region IAP
		/// <summary>
		/// Hides the modal opened by FinishMission and clears GameplayRunning before any result
		/// dialog appears.
		/// </summary>
		void OnFinishMissionCommandComplete(Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage)
		{
			DialogWait.HideModal();

			Env.flags.Reset(EnvFlags.GameplayRunning);

			if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
			{
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}

                
			MissionRef playedMission = reference.Get<MissionRef>(rules.gameState.LastPlayedMissionID);

			if (playedMission is PVPWalledGardenBotRef)
			{
				if (response.win)
				{
					Analytics.Calculator.SetOpponentVP(Analytics.Calculator.GetOpponentRating() - 1);
				}

				Analytics.Calculator.SetPlayerPVP_VPReward(rules.GetRewardsForMission(playedMission, response.win).vp);
			}

			Env.gameAnalytics.PROG__MISSION_ENDED(response.win, playedMission is PVPWalledGardenBotRef);
			Analytics.Calculator.SetPlayerPVPReward(null);
			PrototypeGame.Mission = null;

			if (Env.tutorial == null)
			{
				// Session counters are updated only outside the tutorial and before the checks
				// below, so a count of 1 means this is the first result of that kind for the
				// mission.
				UpdateMissionSessionStats(response.win);
			}

			if (response.win)
			{
				if (IsFirstWinMissionSession() || Env.tutorial != null)
				{
					Env.playhaven.SetNextPlayhavenOnGUI(() =>
					{
						Env.playhaven.MissionSuccess(playedMission.id, 1);
					});
				}
			}
			else
			{
				if (IsFirstLoseMissionSession())
				{
					Env.playhaven.SetNextPlayhavenOnGUI(() =>
					{
						Env.playhaven.MissionFailure(playedMission.id, 1);
					});
				}
				else if(IsThirdLoseMissionSession())
				{
					Env.playhaven.SetNextPlayhavenOnGUI(() =>
					{
						Env.playhaven.MissionFailure(playedMission.id, 3);
					});
				}
			}

			// Hands over to ProcessFinishMission, which decides between the duel-style and the
			// mission result dialog.
			ProcessFinishMission(response, isOfferVideoAvailable, armorSufferedDamage, playedMission is PVPWalledGardenBotRef);
		}

		void OnFinishDuelCommandComplete(Cmd_finishDuel.Response response, bool isOfferVideoAvailable, float armorSufferedDamage)
		{
			// Sets the PVP reward for the analytics call and clears it right after, so the value
			// does not leak into later events.
			if (response.reward.Win)
			{
				Analytics.Calculator.SetOpponentVP(Analytics.Calculator.GetOpponentRating() - 1);
			}

			Analytics.Calculator.SetPlayerPVPReward(response.reward);
			Env.gameAnalytics.PROG__MISSION_ENDED(response.reward.Win, true);
			Analytics.Calculator.SetPlayerPVPReward(null);
			PrototypeGame.Mission = null;

			// Mail and leaderboards are synced before ProcessFinishDuel runs.
			Env.SyncMailLeaderboards(() => ProcessFinishDuel(isOfferVideoAvailable, armorSufferedDamage, response));
		}

		RewardData CreateRewardDataFromRewardRef(bool win, RewardRef reward, int apForWin)
		{
			// A null reward yields 0 for both vp and tc; AP is taken from the caller.
			return new RewardData()
			{
				Win = win,
				VictoryPoints = (reward != null) ? reward.vp : 0,
				ThirdCurrencyVault = (reward != null) ? reward.tc : 0,
				AP = apForWin,
			};
		}

		void ProcessFinishMission(Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage, bool isWalledGarden)
		{
			RewardRef reward = string.IsNullOrEmpty(response.rewardId) ? null : reference.Find<RewardRef>(response.rewardId);
			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			// Dropped ids that the reference does not resolve are left out of the list passed to
			// rules, while the dialogs still receive the raw id list.
			if ((response.dropped_store_items != null) && (response.dropped_store_items.Count > 0))
			{
				response.dropped_store_items.ForEach(i =>
				{
					StoreItemRef it = reference.Get<StoreItemRef>(i);
					if (it != null)
					{
						droppedItems.Add(it);
					}
				});
			}

			// Level, bracket points and AP are captured before rules.FinishMission so the gains
			// can be computed afterwards.
			int prevLevel = rules.GetPlayerLevel();
			int oldBracketPoins = rules.gameState.bracketEventPoints;
			int oldAP = rules.gameState.AP;
			rules.FinishMission(response.win,
				isOfferVideoAvailable,
				Env.serverTime.UtcNow,
				response.rewardId,
				droppedItems);
			ScoreReporter.ReportScore();

			int newLevel = rules.GetPlayerLevel();
			rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);
			bool hasLevelUp = newLevel > prevLevel;

			// After the result dialog, and the level-up dialog if there is one, the event score
			// rewards, then the bracket rewards, then FinalizeMission run in this order.
			Action onTryShowRewards = () =>
			{
				ProcessPVPEventScoreReward(rules.gameState.AP - oldAP, () =>
				{					
					ProcessPVPBracketEventScoreReward(rules.gameState.bracketEventPoints - oldBracketPoins, () =>
					{
						FinalizeMission(isWalledGarden);
					});						
				});
			};

			Action onResultDialogClosed;
			// When the player levels up, the ResultDialogClosed message is sent from
			// ProcessLevelUpDialogs instead of here.
			if (hasLevelUp)
			{
				RewardRef lvlupRewardRef = rules.GetLevelUpReward(newLevel);
				onResultDialogClosed = () => 
				{
					ProcessLevelUpDialogs(lvlupRewardRef, newLevel, onTryShowRewards);
				};
			}
			else
			{
				onResultDialogClosed = () =>
				{
					GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
					LangUtils.InvokeEvent(onTryShowRewards);
				};
			}

			if(isWalledGarden)
            {
				// Walled-garden missions use the duel result dialog with reward data built from
				// the reward ref and the AP gained.
				ResultDialog.CreateFromDuel(
					CreateRewardDataFromRewardRef(response.win, reward, (int)(rules.gameState.AP - oldAP)), 
					response.dropped_store_items, 
					onResultDialogClosed);
			}
			else
			{
				ResultDialog.CreateFromMission(
					response.win, 
					reward, 
					response.dropped_store_items,
					onResultDialogClosed);
			}
		}

		void ProcessPVPEventScoreReward(long apWon, Action onFinish)
		{
			int newAP = rules.gameState.AP;
			// Looks up rewards between the old and new AP; only the first popup receives onFinish,
			// and with no rewards onFinish runs at once.
			List<PVPEventRewardRef> rewards = rules.GetCurrentEventScoreReward(newAP - apWon, newAP);
			if (rewards.Count > 0)
			{
				PVPEventRewardDialog.CreatePopupsForReward(rewards[0], null, onFinish);
				for (int index = 1; index < rewards.Count; index++)
				{
					PVPEventRewardDialog.CreatePopupsForReward(rewards[index]);
				}
			}
			else
			{
				LangUtils.InvokeEvent(onFinish);
			}

			// A cloud save is requested after every call, whether or not rewards were found.
			ASocial_Wrapper.Instance.AndroidGameServices.CloudSave(ASocial_Wrapper.Instance.AndroidGameServices.mTelbeToID);
		}

		void ProcessPVPBracketEventScoreReward(long bpWon, Action onFinish)
		{
			int newBP = rules.gameState.bracketEventPoints;
			List<PVPEventRewardRef> rewards = rules.GetCurrentBracketEventScoreReward(newBP - bpWon, newBP);
			if (rewards.Count > 0)
			{
				PVPEventRewardDialog.CreatePopupsForReward(rewards[0], null, onFinish);
				for (int index = 1; index < rewards.Count; index++)
				{
					PVPEventRewardDialog.CreatePopupsForReward(rewards[index]);
				}
			}
			else
			{
				LangUtils.InvokeEvent(onFinish);
			}
		}

		void ProcessFinishDuel(bool isOfferVideoAvailable, float armorSufferedDamage, Cmd_finishDuel.Response response)
		{
			// Brag data uses the opponent from ActiveDuelData and is set before rules.FinishDuel
			// runs.
			rules.SetBragData(response.mailId, rules.gameState.ActiveDuelData.opponentId);

			Env.flags.Reset(EnvFlags.GameplayRunning);

			if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
			{
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}

			int prevLevel = rules.GetPlayerLevel();

			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			if ((response.dropped_store_items != null) && (response.dropped_store_items.Count > 0))
			{
				response.dropped_store_items.ForEach(i =>
				{
					StoreItemRef it = reference.Get<StoreItemRef>(i);
					if (it != null)
					{
						droppedItems.Add(it);
					}
				});
			}

			rules.FinishDuel(response.reward, isOfferVideoAvailable, Env.serverTime.UtcNow, droppedItems);
			ScoreReporter.ReportScore();

			int newLevel = rules.GetPlayerLevel();
			rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);
			bool hasLevelUp = newLevel > prevLevel;

			Action onTryShowRewards = () =>
			{
				// Duel gains are taken from the reply's reward, with VictoryPoints used as the
				// bracket point gain.
				ProcessPVPEventScoreReward(response.reward.AP, () =>
				{
					ProcessPVPBracketEventScoreReward(response.reward.VictoryPoints, () =>
					{
						FinalizeMission(true);
					});
				});
			};

			Action onResultDialogClosed;
			if (hasLevelUp)
			{
				RewardRef lvlupRewardRef = rules.GetLevelUpReward(newLevel);
				onResultDialogClosed = () => 
				{
					ProcessLevelUpDialogs(lvlupRewardRef, newLevel, onTryShowRewards);
				};
			}
			else
			{
				onResultDialogClosed = () =>
				{
					GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
					LangUtils.InvokeEvent(onTryShowRewards);
				};
			}

			ResultDialog.CreateFromDuel(response.reward, response.dropped_store_items, onResultDialogClosed);
		}

		void ProcessLevelUpDialogs(RewardRef levelUpReward, int level, Action onComplete)
		{
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelUpDialogOpened);

			// The achievement uses the level read from rules, not the level argument passed in.
			Env.achievements.Process(AchievementRef.Type.GainLevel, rules.GetPlayerLevel().ToString());
			Env.achievements.Flush();

			LevelUpDialog.Create(level, levelUpReward, () =>
			{
				GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelUpDialogClosed);
				onComplete();
			});
		}

		/// <summary>
		/// The sync with its own modal runs only when requested; LevelFinished is sent without
		/// waiting for it.
		/// </summary>
		void FinalizeMission(bool needSync)
		{
			LoadingScreen.ShowDefaultLoading();
			if (needSync)
			{
				DialogWait.ShowModal();
				Env.SyncMailLeaderboards(DialogWait.HideModal);
			}
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished);
		}

		void Show3CPopupWindow(Action onWindowClosedAction)
		{
			StoryDialog dialog = StoryDialog.Create(Strings.GetString("LID_3C_POPUP_TITLE"), Strings.GetString("LID_3C_POPUP_MESSAGE"));
			dialog.SetOnCloseAction(onWindowClosedAction);
		}

		/// <summary>
		/// Auto resolving is turned off and a modal shown for the purchase; the validation response
		/// handler is attached only once validation is queued.
		/// </summary>
		public void PurchaseIAP(IAPRef iapRef, bool fromVgp)
		{
			StoreItemRef storeItem = Env.play.reference.Get<StoreItemRef>(iapRef.Get_store_item_id());
			string itemName = Env.play.GetLocalizedName(storeItem);
			var analyticsContext = new Analytics.IAPContext();
			analyticsContext.iap = iapRef;
			analyticsContext.origin = Analytics.IAPContext.Origin.STORE;
			Env.gameAnalytics.IAPS__PURCHASE_CLICKED(analyticsContext);

			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.netflow.ExecuteOperation(new IAPPurchase(iapRef)
			{
				OnValidationQueued = (validationCmd) =>
				{
					validationCmd.OnResponse += (response) =>
					{
						OnValidationResponseRecieved(response, fromVgp);
					};
				},

				OnCanceled = () => { OnPurchaiseCanceled(itemName, fromVgp, analyticsContext); },

				OnDeniedByParentalControl = () => { OnPurchaiseDeniedByParentalControl(itemName, fromVgp, analyticsContext); },

				OnTransactionFailed = (errCode) => { OnPurchaiseTransactionFailed(errCode, itemName, fromVgp, analyticsContext); }
			});
		}

		void OnValidationResponseRecieved(Cmd_validateIAP.Response response, bool fromVgp)
		{
			// On builds where IsBuildGoogle returns true, a reply that is not meant to be
			// finalized trips an assertion.
			if (AJavaTools.Properties.IsBuildGoogle())
			{
				Assertion.Check(response.shouldFinalize, "response.shouldFinalize is FALSE, so here should be NetworkError!");
			}

			if (fromVgp)
			{
				Env.playhaven.SendVgpResolutionRequest(PlayHaven.PurchaseResolution.Bought);
			}

			EndPurchaise();
		}

		/// <summary>
		/// Tracks revenue, then shows the purchased dialog unless IsBuildAmazon returns true;
		/// builds where IsBuildTStore returns true create it through a coroutine.
		/// </summary>
		public void EndValidationIAP(IAPRef iapRef, global::Analytics.IAPContext analyticsContext)
		{
			Env.gameAnalytics.TrackRevenue(analyticsContext);
			if (analyticsContext.iap != null)
			{
				Env.helpShift.TrackRevenueInUSD(analyticsContext.iap.Get_default_price());
			}

			if (!(AJavaTools.Properties.IsBuildAmazon()))
			{
				if (AJavaTools.Properties.IsBuildTStore())
				{
					EnvComponent.Instance.StartCoroutine(IAPPurchaisedDialog.AndroidCreate(iapRef.Get_store_item_id()));
				}
				else
				{
					IAPPurchaisedDialog.Create(iapRef.Get_store_item_id());
				}
			}
		}

		void OnPurchaiseCanceled(string itemName, bool fromVgp, global::Analytics.IAPContext analyticsContext)
		{
			// Before the play state is loaded and the game started, the cancel is ignored with no
			// dialog, analytics or cleanup.
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}

			string title = Strings.GetString("LID_CANCELLED_TRANSACTION_TITLE");
			string message = Strings.GetStringFormat("LID_CANCELLED_TRANSACTION_MESSAGE", itemName);

			if (fromVgp)
			{
				Env.playhaven.SendVgpResolutionRequest(PlayHaven.PurchaseResolution.Cancelled);
			}

			StandardDialog.CreateOK(title, message, null);
			EndPurchaise();

			Env.gameAnalytics.IAPS__PURCHASE_CANCELED(analyticsContext);
		}

		void OnPurchaiseDeniedByParentalControl(string itemName, bool fromVgp, global::Analytics.IAPContext analyticsContext)
		{
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}

			string title = Strings.GetString("LID_DENIED_TRANSACTION_TITLE");
			string message = Strings.GetStringFormat("LID_DENIED_TRANSACTION_MESSAGE", itemName);

			if (fromVgp)
			{
				Env.playhaven.SendVgpResolutionRequest(PlayHaven.PurchaseResolution.Error);
			}

			if (!(AJavaTools.Properties.IsBuildAmazon()))
			{
				StandardDialog.CreateOK(title, message, null);
			}

			EndPurchaise();

			// Parental-control denials are reported to analytics with the item-unavailable billing
			// code.
			analyticsContext.failCode = (int)ASocial.CrossStoreHelper.ePaymentStatusCode.BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE;
			Env.gameAnalytics.IAPS__PURCHASE_FAILED(analyticsContext);
		}

		void OnPurchaiseTransactionFailed(int errCore, string itemName, bool fromVgp, global::Analytics.IAPContext analyticsContext)
		{
			string title = Strings.GetString("LID_FAILED_TRANSACTION_TITLE");
			string message = Strings.GetStringFormat("LID_FAILED_TRANSACTION_MESSAGE", itemName);

			if (fromVgp)
			{
				Env.playhaven.SendVgpResolutionRequest(PlayHaven.PurchaseResolution.Error);
			}

			if (!(AJavaTools.Properties.IsBuildAmazon()))
			{
				StandardDialog.CreateOK(title, message, null);
			}

			EndPurchaise();

			analyticsContext.failCode = errCore;
			Env.gameAnalytics.IAPS__PURCHASE_FAILED(analyticsContext);
		}

		/// <summary>
		/// Shared cleanup for every purchase outcome: turns auto resolving off and hides the wait
		/// modal.
		/// </summary>
		void EndPurchaise()
		{
			Env.netflow.DisableAutoResolver();
			DialogWait.HideModal();
		}

		string GetStatName(bool win)
		{
			string stat = string.Empty;
			if (win)
			{
				stat = "complete_mission_";
			}
			else
			{
				stat = "failure_mission_";
			}

			// Builds a PlayerPrefs key from the result prefix and the last played mission's order
			// number, e.g. complete_mission_12.
			return stat + reference.Get<MissionRef>(rules.gameState.LastPlayedMissionID).order_number.ToString();
		}

		bool IsFirstWinMissionSession()
		{
			return PlayerPrefs.GetInt(GetStatName(true), 0) == 1;
		}

		bool IsFirstLoseMissionSession()
		{
			return PlayerPrefs.GetInt(GetStatName(false), 0) == 1;
		}

		bool IsThirdLoseMissionSession()
		{
			return PlayerPrefs.GetInt(GetStatName(false), 0) == 3;
		}

		void UpdateMissionSessionStats(bool win)
		{
			string stat = GetStatName(win);
			// A missing key reads as 0, so the first result stores 1.
			int currentCount = PlayerPrefs.GetInt(stat, 0) + 1;
			PlayerPrefs.SetInt(stat, currentCount);
		}
		#endregion

		#region Upgrades with timer

		void AddUpgradeWithTimer(string upgrade)
		{
			string upgradesWithTimer = PlayerPrefs.GetString(UPGRADE_STARTED_WITH_TIMER);
			// Adds a comma only when the list is not empty; example: "a" plus "b" becomes "a,b".
			upgradesWithTimer += (!string.IsNullOrEmpty(upgradesWithTimer) ? "," : string.Empty) + upgrade;
			PlayerPrefs.SetString(UPGRADE_STARTED_WITH_TIMER, upgradesWithTimer);
		}

		public string[] GetUpgradesStartedWithTimer()
		{
			string upgradesWithTimer = PlayerPrefs.GetString(UPGRADE_STARTED_WITH_TIMER);
			// An empty stored value splits into one empty entry, which
			// UpdateUpgradesStartedWithTimer skips.
			return upgradesWithTimer.Split(",".ToCharArray());
		}

		public void UpdateUpgradesStartedWithTimer()
		{
			string updatedUpgradesList = string.Empty;
			string[] upgrades = GetUpgradesStartedWithTimer();
			for (int i = 0; i < upgrades.Length; i++)
			{
				if (!string.IsNullOrEmpty(upgrades[i]))
				{
					StoreItemRef storeItemRef = reference.Find<StoreItemRef>(upgrades[i]);
					if (storeItemRef != null)
					{
						UpgradeRef upgradeRef = reference.Find<UpgradeRef>(storeItemRef.Get_item_id());
						if (upgradeRef != null)
						{
							// Entries are kept only while their upgrade is not yet in the
							// inventory; unknown ids and finished upgrades are dropped.
							if ((upgradeRef is BaseUpgradeRef && !rules.gameState.Inventory.GetBaseUpgrades().Contains(upgradeRef.id))
								|| (upgradeRef is WeaponUpgradeRef && !rules.gameState.Inventory.GetWeaponUpgrades().Contains(upgradeRef.id)))
							{
								updatedUpgradesList += (!string.IsNullOrEmpty(updatedUpgradesList) ? "," : string.Empty) + upgrades[i];
							}
						}
					}
				}
			}
			PlayerPrefs.SetString(UPGRADE_STARTED_WITH_TIMER, updatedUpgradesList);
		}
		#endregion
	}
}
