/*
 * Builds new GameState objects from reference data. Each public entry point names a GameStateRef
 * by id: "initial" or one of two cheated tutorial setups. CreateFromRef starts from CreateEmpty's
 * defaults and then overwrites currency, the base unit set, consumables, weapons, weapon upgrades,
 * completed missions and the tutorial step from that ref. Drone parts come from a separate
 * reference parameter, and all player data timers start at the moment of creation.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class GameStateFactory
	{
		public static GameState CreateInitial(IReference reference)
		{
			return CreateFromRef("initial", reference);
		}

		public static GameState CreateCheatedTutorial_BeforePVP(IReference reference)
		{
			return CreateFromRef("cheated_tutorial_before_PvP", reference);
		}

		public static GameState CreateCheatedTutorial_All(IReference reference)
		{
			return CreateFromRef("cheated_tutorial", reference);
		}

		private static GameState CreateFromRef(string refId, IReference reference)
		{
			GameStateRef stateRef = reference.Get<GameStateRef>(refId);
			GameState state = CreateEmpty(reference);
			// The currency, consumable, weapon, upgrade and mission setters each clear their part
			// first, so the ref's values replace the defaults from CreateEmpty rather than adding
			// to them.
			SetCurrencyFromRef(state, stateRef);
			SetBaseUnitSetFromRef(state, stateRef);
			SetConsumablesFromRef(state, stateRef);
			SetWeaponsFromRef(state, stateRef, reference);
			SetWeaponUpgradesFromRef(state, stateRef);
			SetCompletedMissions(state, stateRef);
			SetTutorialStep(state, stateRef);
			// Drone parts go in through AddCountableItem after SetConsumablesFromRef has run
			// ClearCountable; moving this call earlier would put those parts ahead of that clear.
			AssignInitialDroneParts(state, reference);
			state.pvpWinPoints = 0;
			state.bracketEventPoints = 0;
			CreatePlayerDataFromRef(state.PlayerData, stateRef);
			return state;
		}

		private static void CreatePlayerDataFromRef(PlayerData playerData, GameStateRef stateRef)
		{
			// One shared timestamp makes every timer field start at the same instant of creation.
			DateTime now = DateTime.UtcNow;
			playerData.LastTimeOfCollectSupply = now;
			playerData.LastLeaderboardSync = now;
			playerData.LastEnergyWaistOrRestore = now;
			playerData.baseAttackedMaxTimeOfFinish = now;
			playerData.pvpUnBlockTime = now;
			playerData.IAPsPurchased = 0;
			playerData.RealMoneySpent = 0f;
			// Only experience, energy bars and supply count come from the ref; the other counters
			// start at zero and the event names start as empty strings.
			playerData.Experience = stateRef.xp;
			playerData.EnergyBars = stateRef.pvp_energy;
			playerData.SupplyCount = stateRef.supply_count;
			playerData.Wins = 0;
			playerData.Loses = 0;
			playerData.CurrentEventName = string.Empty;
			playerData.CurrentBracketEventName = string.Empty;
			playerData.CurrentBracketEventBracketName = string.Empty;
			playerData.LastFinishedEventName = string.Empty;
			playerData.APInLastFinishedEvent = 0;
		}

		private static void SetBaseUnitSetFromRef(GameState state, GameStateRef stateRef)
		{
			// Sets and equips the base unit set in one call; unlike the other setters, this one
			// clears nothing first.
			state.Inventory.SetAndEquipBaseUnitSet(stateRef.base_unit_set);
		}

		private static void SetCurrencyFromRef(GameState state, GameStateRef stateRef)
		{
			state.Inventory.ClearCurrency();
			state.Inventory.AddSoftCurrency(stateRef.sc);
			state.Inventory.AddHardCurrency(stateRef.hc);
			state.Inventory.AddThirdCurrency(stateRef.tc);
		}

		private static void SetConsumablesFromRef(GameState state, GameStateRef stateRef)
		{
			state.Inventory.ClearCountable();
			foreach (var consumable in stateRef.GetConsumables())
			{
				// Each consumable id from the ref is added with its own count, read from the same
				// ref.
				state.Inventory.AddCountableItem(consumable, stateRef.GetConsumableCount(consumable));
			}
		}

		private static void SetWeaponsFromRef(GameState state, GameStateRef stateRef, IReference reference)
		{
			state.Inventory.ClearWeapons();
			foreach (var weapon in stateRef.GetWeapons())
			{
				// Each weapon in the ref is added and equipped in list order, through the helper
				// that asserts the weapon exists in the reference.
				GameStateUtils.AddAndEquipWeapon(reference, state.Inventory, weapon);
			}
		}

		private static void SetWeaponUpgradesFromRef(GameState state, GameStateRef stateRef)
		{
			state.Inventory.ClearWeaponUpgrades();
			foreach (var weaponUpgrade in stateRef.GetWeaponUpgrades())
			{
				state.Inventory.AddWeaponUpgrade(weaponUpgrade);
			}
		}

		private static void SetCompletedMissions(GameState state, GameStateRef stateRef)
		{
			state.PlayerData.CompletedMissions_02.Clear();
			foreach (var mission in stateRef.GetCompletedMissions())
			{
				state.PlayerData.CompletedMissions_02.Add(new CompletedMissionData(mission));
			}
		}

		private static void SetTutorialStep(GameState state, GameStateRef stateRef)
		{
			// The ref stores the step as its enum name; Enum.Parse is case-sensitive and throws
			// ArgumentException if the text names no TutorialData.Step member.
			state.TutorialData.SetCurrentStep((TutorialData.Step)Enum.Parse(typeof(TutorialData.Step), stateRef.tutorial_step));
		}

		private static GameState CreateEmpty(IReference reference)
		{
			GameState gameState = new GameState();
			gameState.AP = 0;
			gameState.consecutiveWins = 0;
			gameState.consecutivePvpFinds = 0;
			gameState.bracketEventPoints = 0;
			gameState.pvpWinPoints = 0;
			gameState.nickname = "trololo";
			gameState.TutorialData = CreateInitialTutorialData();
			gameState.gameSettingsData = CreateInitialGameSettingsData();
			gameState.RatedOrDenied = false;
			gameState.isFullEngergyCVAViewed = false;
			gameState.doubleRewardCVAMissions = new List<string>();
			// Empties the inventory, then gives it a base room set chosen at random from the
			// reference.
			gameState.Inventory.Clear();
			gameState.Inventory.SetBaseRoomSet(GetStartRoomSetId(reference));
			gameState.IsDuelAllIn = false;
			gameState.DroneTutorialCompleted = false;
			gameState.LostDronesCount = 0;
			gameState.LostDronesRebateTC = 0;

			return gameState;
		}

		public static void AssignInitialDroneParts(GameState state, IReference reference)
		{
			// The parameter holds a serialized ingredient list; each entry's craftPartId is added
			// as a countable item with its amount.
			string initialDroneParts = RefUtils.GetString(reference, "initial_drone_parts");
			var parts = RefUtils.ReadAll<CraftRecipeRef.Ingredient>(initialDroneParts);
			foreach (var part in parts)
			{
				state.Inventory.AddCountableItem(part.craftPartId, part.amount);
			}
		}

		private static TutorialData CreateInitialTutorialData()
		{
			TutorialData data = new TutorialData();
			data.SetCurrentStep(TutorialData.Step.Start);
			return data;
		}

		private static GameSettingsData CreateInitialGameSettingsData()
		{
			// Assigning NotificationsEnabled here runs its setter for the first time on this
			// object, so it initializes the notification wrapper instead of logging a change.
			GameSettingsData data = new GameSettingsData
			{
				MusicEnabled = true,
				SoundsEnabled = true,
				SensivityLevel = 1,
				NotificationsEnabled = false,
				BraggingEnabled = true
			};
			return data;
		}

		private static string GetStartRoomSetId(IReference reference)
		{
			return RefUtils.GetRandomBaseRoomSetId(reference, new List<string>());
		}
	}
}
