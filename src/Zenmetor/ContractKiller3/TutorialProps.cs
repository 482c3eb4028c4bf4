/*
 * Answers what the onboarding tutorial currently allows. Each property checks whether Env.tutorial
 * exists and then maps the saved TutorialData step to a flag, mostly through a switch. With no
 * tutorial running, mission flags return false, and most lock flags fall back to whether the drone
 * tutorial is executing. MissionCantContainContextualTutorial and CanShowBaseOverhelmWarning
 * return true in that case. Several properties share the same step sets, and CraftLocked and
 * BankDisabled follow StoreLocked, so editing one list may require matching edits in others.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Place for all tutorial criteria checkers
	/// </summary>
	public static class TutorialProps
	{
		// Tutorial haven't ended yet
		public static bool InProgress
		{
			// The tutorial counts as in progress exactly while Env.tutorial is non-null. Every
			// step check below tests this first.
			get { return Env.tutorial != null; }
		}

		// Drone tutorial haven't ended yet
		public static bool DroneTutorialInProgress
		{
			// The null check makes this false when no drone tutorial object exists.
			get { return (Env.droneTutorial != null) && Env.droneTutorial.Executing; }
		}

		public static TutorialData.Step CurrentStep
		{
			// Re-queried from the game state on each access, so properties that compare it several
			// times read it several times.
			get { return Env.play.rules.gameState.TutorialData.GetCurrentStep(); }
		}

		/// <summary>
		/// Missions launched from the listed after-mission steps count as tutorial-started. At
		/// Wait_For_Mission_005, only the mission whose id equals the reference string
		/// tutorial_mission_005 counts.
		/// </summary>
		public static bool MissionStartedByTutorial(String missionId)
		{
			if (InProgress == false) return false;

			switch (CurrentStep)
			{
				case TutorialData.Step.After_Mission_001_WithAssault:
				case TutorialData.Step.After_Mission_002:
				case TutorialData.Step.After_Mission_003_WithUpgrade:
				case TutorialData.Step.After_Mission_006:
					return true;
				case TutorialData.Step.Wait_For_Mission_005:
					return missionId == RefUtils.GetString(Env.play.reference, "tutorial_mission_005");
				default:
					return false;
			}
		}

		/// <summary>
		/// True means a contextual tutorial may appear, which ContextualTutorialStep requires. It
		/// is true outside the tutorial and in non-mission steps, and false in the scripted mission
		/// steps and PVP.
		/// </summary>
		public static bool MissionCantContainContextualTutorial
		{
			get
			{
				if (InProgress == false) return true;

				switch (CurrentStep)
				{
					case TutorialData.Step.Mission_001:
					case TutorialData.Step.Mission_002:
					case TutorialData.Step.Mission_003:
					case TutorialData.Step.Mission_004:
					case TutorialData.Step.Mission_005:
					case TutorialData.Step.Mission_1001:
					case TutorialData.Step.PVP:
						return false;
					default:
						return true;
				}
			}
		}

		/// <summary>
		/// Always the negation of MissionCantContainContextualTutorial. Both use the same step
		/// list, and outside the tutorial this returns false where that returns true.
		/// </summary>
		public static bool MissionFinishedByTutorial
		{
			get
			{
				if (InProgress == false)
				{
					return false;
				}

				switch (CurrentStep)
				{
					case TutorialData.Step.Mission_001:
					case TutorialData.Step.Mission_002:
					case TutorialData.Step.Mission_003:
					case TutorialData.Step.Mission_004:
					case TutorialData.Step.Mission_005:
					case TutorialData.Step.Mission_1001:
					case TutorialData.Step.PVP:
						return true;
					default:
						return false;
				}
			}
		}

		public static bool ShouldShowSpecialLoadingScreen
		{
			// Only the Mission_001 step gets the special loading screen.
			get { return InProgress && (CurrentStep == TutorialData.Step.Mission_001); }
		}

		/// <summary>
		/// Uses the same step set as MissionFinishedByTutorial, HideForfeitInPause and
		/// PlayerIsImmortal.
		/// </summary>
		public static bool SkipMissionObjectiveAtStart
		{
			get
			{
				if (InProgress == false)
				{
					return false;
				}

				switch (CurrentStep)
				{
					case TutorialData.Step.Mission_001:
					case TutorialData.Step.Mission_002:
					case TutorialData.Step.Mission_003:
					case TutorialData.Step.Mission_004:
					case TutorialData.Step.Mission_005:
					case TutorialData.Step.Mission_1001:
					case TutorialData.Step.PVP:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Uses the scripted mission set minus Mission_004, whose timer IgnoreMissionTimer covers
		/// instead.
		/// </summary>
		public static bool DisableMissionTimer
		{
			get
			{
				if (InProgress == false) return false;

				switch (CurrentStep)
				{
					case TutorialData.Step.Mission_001:
					case TutorialData.Step.Mission_002:
					case TutorialData.Step.Mission_003:
					case TutorialData.Step.Mission_005:
					case TutorialData.Step.Mission_1001:
					case TutorialData.Step.PVP:
						return true;
					default:
						return false;
				}
			}
		}

		public static bool IgnoreMissionTimer
		{
			get
			{
				if (InProgress == false) return false;

				switch (CurrentStep)
				{
					case TutorialData.Step.Mission_004:
						return true;
					default:
						return false;
				}
			}
		}

		public static bool HideForfeitInPause
		{
			get
			{
				if (InProgress == false) return false;

				switch (CurrentStep)
				{
					case TutorialData.Step.Mission_001:
					case TutorialData.Step.Mission_002:
					case TutorialData.Step.Mission_003:
					case TutorialData.Step.Mission_004:
					case TutorialData.Step.Mission_005:
					case TutorialData.Step.Mission_1001:
					case TutorialData.Step.PVP:
						return true;
					default:
						return false;
				}
			}
		}

		public static bool PlayerIsImmortal
		{
			get
			{
				if (InProgress == false) return false;

				switch (CurrentStep)
				{
					case TutorialData.Step.Mission_001:
					case TutorialData.Step.Mission_002:
					case TutorialData.Step.Mission_003:
					case TutorialData.Step.Mission_004:
					case TutorialData.Step.Mission_005:
					case TutorialData.Step.Mission_1001:
					case TutorialData.Step.PVP:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Items go unconsumed only in Mission_004 and Mission_005.
		/// </summary>
		public static bool IgnoreItemConsuming
		{
			get
			{
				if (InProgress == false) return false;

				switch (CurrentStep)
				{
					case TutorialData.Step.Mission_004:
					case TutorialData.Step.Mission_005:
						return true;
					default:
						return false;
				}
			}
		}

		public static bool HomeLocked
		{
			get
			{
				// Outside the main tutorial, home stays locked while the drone tutorial executes.
				// StoreLocked, PvPLocked, CampaignLocked, SocialLocked and
				// EarlyUnlockPromotionLocked use the same fallback.
				if (InProgress == false) return DroneTutorialInProgress;

				switch (CurrentStep)
				{
					case TutorialData.Step.After_Mission_006:
					case TutorialData.Step.PVP:
					case TutorialData.Step.Base:
					case TutorialData.Step.After_Mission_001:
					case TutorialData.Step.After_Mission_001_WithAssault:
					case TutorialData.Step.After_Mission_002:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// CraftLocked and BankDisabled both return this value.
		/// </summary>
		public static bool StoreLocked
		{
			get
			{
				if (InProgress == false) return DroneTutorialInProgress;

				switch (CurrentStep)
				{
					case TutorialData.Step.After_Mission_001:
					case TutorialData.Step.After_Mission_001_WithAssault:
					case TutorialData.Step.After_Mission_002:
					case TutorialData.Step.After_Mission_003:
					case TutorialData.Step.After_Mission_006:
					case TutorialData.Step.PVP:
					case TutorialData.Step.Base:
						return true;
					default:
						return false;
				}
			}
		}

		public static bool CraftLocked
		{
			get { return StoreLocked; }
		}

		public static bool BankDisabled
		{
			get { return StoreLocked; }
		}

		/// <summary>
		/// Hidden only in the four early after-mission steps; false outside the tutorial.
		/// </summary>
		public static bool HideWeaponUpgrade
		{
			get
			{
				if (InProgress == false) return false;

				switch (CurrentStep)
				{
					case TutorialData.Step.After_Mission_001:
					case TutorialData.Step.After_Mission_001_WithAssault:
					case TutorialData.Step.After_Mission_002:
					case TutorialData.Step.After_Mission_003:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Locked through the middle steps, including PVP and Collect, but not in Base or
		/// BaseWithUpgrade.
		/// </summary>
		public static bool BaseUpgradeLocked
		{
			get
			{
				if (InProgress == false) return false;

				switch (CurrentStep)
				{
					case TutorialData.Step.After_Mission_001:
					case TutorialData.Step.After_Mission_001_WithAssault:
					case TutorialData.Step.After_Mission_002:
					case TutorialData.Step.After_Mission_003:
					case TutorialData.Step.After_Mission_003_WithUpgrade:
					case TutorialData.Step.Wait_For_Mission_005:
					case TutorialData.Step.Until_After_Mission_006:
					case TutorialData.Step.After_Mission_006:
					case TutorialData.Step.WaitForSomeMissions:
					case TutorialData.Step.PVP:
					case TutorialData.Step.Collect:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// The PVP step is not in the list, so PvP opens at that step while the surrounding steps
		/// keep it locked.
		/// </summary>
		public static bool PvPLocked
		{
			get
			{
				if (InProgress == false) return DroneTutorialInProgress;

				switch (CurrentStep)
				{
					case TutorialData.Step.After_Mission_001:
					case TutorialData.Step.After_Mission_001_WithAssault:
					case TutorialData.Step.After_Mission_002:
					case TutorialData.Step.After_Mission_003:
					case TutorialData.Step.After_Mission_003_WithUpgrade:
					case TutorialData.Step.Wait_For_Mission_005:
					case TutorialData.Step.Until_After_Mission_006:
					case TutorialData.Step.After_Mission_006:
					case TutorialData.Step.WaitForSomeMissions:
					case TutorialData.Step.Base:
					case TutorialData.Step.BaseWithUpgrade:
					case TutorialData.Step.Collect:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Campaign is locked only in the PVP, Base and Collect steps.
		/// </summary>
		public static bool CampaignLocked
		{
			get
			{
				if (InProgress == false) return DroneTutorialInProgress;

				switch (CurrentStep)
				{
					case TutorialData.Step.PVP:
					case TutorialData.Step.Base:
					case TutorialData.Step.Collect:
						return true;
					default:
						return false;
				}
			}
		}

		public static bool SocialLocked
		{
			get
			{
				if (InProgress == false) return DroneTutorialInProgress;

				switch (CurrentStep)
				{
					case TutorialData.Step.After_Mission_001:
					case TutorialData.Step.After_Mission_001_WithAssault:
					case TutorialData.Step.After_Mission_002:
					case TutorialData.Step.After_Mission_003:
					case TutorialData.Step.After_Mission_003_WithUpgrade:
					case TutorialData.Step.Wait_For_Mission_005:
					case TutorialData.Step.Until_After_Mission_006:
					case TutorialData.Step.After_Mission_006:
					case TutorialData.Step.WaitForSomeMissions:
					case TutorialData.Step.PVP:
					case TutorialData.Step.Base:
					case TutorialData.Step.BaseWithUpgrade:
					case TutorialData.Step.Collect:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Inverted default: locked in every step except PVP, Base, BaseWithUpgrade, Complete and
		/// Completed. Outside the tutorial it is unlocked, with no drone fallback.
		/// </summary>
		public static bool CollectSupplyPromotionLocked
		{
			get
			{
				if (InProgress == false) return false;
				switch (CurrentStep)
				{
					case TutorialData.Step.PVP:
					case TutorialData.Step.Base:
					case TutorialData.Step.BaseWithUpgrade:
					case TutorialData.Step.Complete:
					case TutorialData.Step.Completed:
						return false;
					default:
						return true;
				}
			}
		}

		/// <summary>
		/// Stays locked until the step reaches Complete or Completed.
		/// </summary>
		public static bool EarlyUnlockPromotionLocked
		{
			get
			{
				if (InProgress == false) return DroneTutorialInProgress;

				switch (CurrentStep)
				{
					case TutorialData.Step.Complete:
					case TutorialData.Step.Completed:
						return false;
					default:
						return true;
				}
			}
		}

		public static bool SkipAutoselectUpgrade
		{
			get
			{
				if (InProgress == false) return false;

				switch (CurrentStep)
				{
					// Upgrade autoselection is skipped only at After_Mission_003 and Base.
					case TutorialData.Step.After_Mission_003:
					case TutorialData.Step.Base:
						return true;
					default:
						return false;
				}
			}
		}

		public static bool SkipPlayhaven
		{
			get
			{
				// True for the whole tutorial except the WaitForSomeMissions, Complete and
				// Completed steps. Reads CurrentStep up to three times.
				return InProgress && (CurrentStep != TutorialData.Step.WaitForSomeMissions) &&
					   (CurrentStep != TutorialData.Step.Complete) && (CurrentStep != TutorialData.Step.Completed);
			}
		}

		public static Boolean DoNotShowBuyButtons
		{
			get
			{
				// Short-circuit evaluation keeps Env.tutorial from being dereferenced when null.
				// This compares the running step object's type, not the saved TutorialData step.
				return InProgress && (Env.tutorial.CurrentStepType == typeof (TutorialStep_BackFromStore));
			}
		}

		public static bool CanShowBaseOverhelmWarning {
			get {
				return !InProgress;
			}
		}

		public static bool BlockThirdCurrency {
			get {
				// True for the whole tutorial regardless of step, as is IgnoreEnergyButton.
				return InProgress == true;
			}
		}

		public static bool IgnoreEnergyButton {
			get {
				return InProgress == true;
			}
		}

		public static bool PVPIsFree {
			get {
				// Defers to TutorialData.PVPIsFree only while the tutorial runs; false otherwise.
				return InProgress && Env.play.rules.gameState.TutorialData.PVPIsFree ();
			}
		}
	}
}
