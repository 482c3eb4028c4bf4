/*
 * Applies tutorial step changes to the game state. SetStep looks up the step in a table of side
 * effects, runs any match, and then records the step. The side effects buy the tutorial's assault
 * weapon, a weapon upgrade for soft currency or a base upgrade for third currency, using ids read
 * from reference parameters. They can also replace the whole state with a cheated tutorial state
 * from GameStateFactory.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class PlayRulesTutorial
	{
		public class Logger: LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("Tutorial.PlayRulesTutorial"); }
		}

		/// <summary>
		/// Only these five steps have side effects; SetStep simply records any other step.
		/// </summary>
		private static readonly Dictionary<TutorialData.Step, Action<PlayRules>> TutorialStepActions = new Dictionary<TutorialData.Step, Action<PlayRules>>
		{
			{ TutorialData.Step.After_Mission_001_WithAssault, ApplyStep_After_Mission_001_WithAssault },
			{ TutorialData.Step.After_Mission_003_WithUpgrade, ApplyStep_After_Mission_003_WithUpgrade },
			{ TutorialData.Step.BaseWithUpgrade, ApplyStep_BaseWithUpgrade },
			{ TutorialData.Step.Cheat_BeforePVP, ApplyStep_Cheat_BeforePVP },
			{ TutorialData.Step.Cheat_All, ApplyStep_Cheat_All }
		};

		/// <summary>
		/// Names of reference parameters whose string values are the tutorial item ids.
		/// </summary>
		private const string ASSAULT_WEAPON_PARAM_ID = "tutorial_assault_id";
		private const string HEAVY_WEAPON_PARAM_ID = "tutorial_heavy_id";
		private const string TESLA_WEAPON_PARAM_ID = "tutorial_tesla_id";
		private const string WEAPON_UPGRADE_PARAM_ID = "tutorial_weapon_upgrade";
		private const string BASE_UPGRADE_PARAM_ID = "tutorial_base_upgrade";
		
		public static void SetStep(PlayRules rules, TutorialData.Step tutorialStep)
		{			
			Logger.Info("SetStep \"{0}\"", tutorialStep);
			
			Action<PlayRules> tutorialStepAction;
			if (TutorialStepActions.TryGetValue(tutorialStep, out tutorialStepAction))
			{
				// Runs before the step is recorded; rules.gameState is read again afterwards, so
				// if the action replaces the state, the step is recorded on the replacement.
				tutorialStepAction.Invoke(rules);
			}
			
			rules.gameState.TutorialData.SetCurrentStep(tutorialStep);
		}
		
		public static string GetAssaultWeaponId(IReference reference)
		{
			return RefUtils.GetString(reference, ASSAULT_WEAPON_PARAM_ID);
		}
		
		public static string GetHeavyWeaponId(IReference reference)
		{
			return RefUtils.GetString(reference, HEAVY_WEAPON_PARAM_ID);
		}
		
		public static string GetTeslaWeaponId(IReference reference)
		{
			return RefUtils.GetString(reference, TESLA_WEAPON_PARAM_ID);
		}
		
		public static string GetWeaponUpgrade(IReference reference)
		{
			return RefUtils.GetString(reference, WEAPON_UPGRADE_PARAM_ID);
		}
		
		public static WeaponUpgradeRef GetWeaponUpgradeRef(IReference reference)
		{
			// Resolves the upgrade id stored in the parameter into its WeaponUpgradeRef.
			return reference.Get<WeaponUpgradeRef>(GetWeaponUpgrade(reference));
		}
		
		public static string GetBaseUpgrade(IReference reference)
		{
			return RefUtils.GetString(reference, BASE_UPGRADE_PARAM_ID);
		}
		
		public static BaseUpgradeRef GetBaseUpgradeRef(IReference reference)
		{
			return reference.Get<BaseUpgradeRef>(GetBaseUpgrade(reference));
		}
		
		private static void ApplyStep_After_Mission_001_WithAssault(PlayRules rules)
		{
			BuyWeapon(rules, GetAssaultWeaponId(rules.reference));
		}
		
		private static void ApplyStep_After_Mission_003_WithUpgrade(PlayRules rules)
		{
			BuyWeaponUpgradeForSC(rules, GetWeaponUpgradeRef(rules.reference));
		}
		
		private static void ApplyStep_BaseWithUpgrade(PlayRules rules)
		{
			BuyBaseUpgradeForTC(rules, GetBaseUpgradeRef(rules.reference));
		}
		
		private static void ApplyStep_Cheat_BeforePVP(PlayRules rules)
		{
			rules.AssignGameState(GameStateFactory.CreateCheatedTutorial_BeforePVP(rules.reference));
		}
		
		private static void ApplyStep_Cheat_All(PlayRules rules)
		{
			rules.AssignGameState(GameStateFactory.CreateCheatedTutorial_All(rules.reference));
		}

		private static void AddWeapon(PlayRules rules, string weaponId)
		{
			rules.gameState.Inventory.AddWeapon(weaponId);
			rules.gameState.Inventory.EquipWeapon(weaponId);
		}

		private static void BuyWeapon(PlayRules rules, string weaponId)
		{
			// Uses the store item whose item_id equals the weapon id and charges its soft-currency
			// price in full, unlike the upgrade purchases below, which are capped at the balance.
			StoreItemRef storeItem = rules.reference.GetAll<StoreItemRef>().Find(item => item.item_id == weaponId);
			int price = rules.GetPrice(storeItem, CountableItem.Type.sc);
			rules.ConsumeCurrency(storeItem, CountableItem.Type.sc, price);
			AddWeapon(rules, weaponId);
		}
		
		private static void BuyWeaponUpgradeForSC(PlayRules rules, UpgradeRef upgrade)
		{
			// Passes the current soft-currency balance as the cap.
			ConsumeCurrency(rules, upgrade, CountableItem.Type.sc, rules.gameState.Inventory.SoftCurrency);
			rules.gameState.Inventory.AddWeaponUpgrade(upgrade.id);
		}
		
		private static void BuyBaseUpgradeForTC(PlayRules rules, UpgradeRef upgrade)
		{
			ConsumeCurrency(rules, upgrade, CountableItem.Type.tc, rules.gameState.Inventory.ThirdCurrency);
			rules.gameState.Inventory.AddBaseUpgrade(upgrade.id);
		}

		/// <summary>
		/// Charges the store price capped at the given balance: a price of 500 against 300 in hand
		/// consumes 300 and leaves zero. The balance passed in must belong to the same currency
		/// type.
		/// </summary>
		private static void ConsumeCurrency(PlayRules rules, UpgradeRef upgrade, CountableItem.Type currency, int playerMoney)
		{
			StoreItemRef storeItemUpgrade = rules.GetStoreItemOf(upgrade.id);
			int price = rules.GetPrice(storeItemUpgrade, currency);

			if (price > playerMoney)
			{
				price = playerMoney;
			}
			
			rules.ConsumeCurrency(storeItemUpgrade, currency, price);
		}
	
		private static void CompleteMission(PlayRules rules, string tutorialMissionParamId)
		{
			string missionId = RefUtils.GetString(rules.reference, tutorialMissionParamId);
			// Appends the mission read from the given parameter without checking whether it is
			// already in the list.
			rules.gameState.PlayerData.CompletedMissions_02.Add(new CompletedMissionData(missionId));
		}
	}
}
