/*
 * Builds the briefing side panel for a selected campaign mission and launches the mission from it.
 * Init stores the mission, fills the title, description and objective labels from localized format
 * strings that share one mission-dependent argument, and switches between the regular and trial
 * layouts. It then rebuilds the two weapon plates and the reward plates, and starts label
 * animations on higher UI quality. OnPlayButton relies on the mission stored by Init and either
 * calls Fight directly or first shows a warning when the win reward's third currency would
 * overfill the vault. Fight sets a flag that makes later Play presses do nothing until Init runs
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;

namespace Zenmetor.ContractKiller3
{
	public class CampaignScreenSidePanelBriefing : CampaignScreenSidePanel
	{
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelBriefing";
		public UIWidget Background;
		public UIPositionsSwitcher PositionSwitcher;
		public LabelLocalization MissionDescriptionTitleRegular;
		public LabelLocalization MissionDescriptionTitleTrial;
		public LabelLocalization MissionDescriptionTextRegular;
		public LabelLocalization MissionDescriptionTextTrial;
		public UISprite MissionLine;
		public Transform ObjectiveIconOffset;
		public LabelLocalization MissionObjectivePrimary;
		public LabelLocalization MissionObjectiveSecondary;
		public GameObject WeaponPlatePrefab;
		public GameObject WeaponPlateEmptyPrefab;
		public Transform LeftWeaponParent;
		public Transform RightWeaponParent;
		public List<Transform> RewardPlatesPositions = new List<Transform>();
		public WidgetsCenterer RewardsCenterer;
		public GameObject ViewDropButton;
		public LabelLocalization WeaponPower;
		public StoreItemIcon StoreIcon;
		public ItemStarsPlate StarsPlate;
		public DLCDownloadManager DownloadManager;

		public GameObject RegularGroup;
		public GameObject TrialGroup;

		private MissionRef _mission;
		/// <summary>
		/// Set by Fight and cleared only by Init, so a second Play press on the same briefing
		/// returns early instead of starting the mission twice.
		/// </summary>
		private bool _missionStarted;
		private bool _cheatMission;

		private GameObject _weaponIcon;
		
		/// <summary>
		/// The current plates are kept so the next Init can destroy them before building new ones.
		/// </summary>
		private GameObject _leftWeaponPlate;
		private GameObject _rightWeaponPlate;
		
		/// <summary>
		/// Filled in Init and read by OnViewDrop; the View Drop button is shown only when this list
		/// is non-empty.
		/// </summary>
		private List<DropRef> _possibleDrop = new List<DropRef>();

		public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen)
		{
			return Create(parentScreen, PREFAB_PATH);
		}

		public override Vector2 GetSize()
		{
			return Background.localSize;
		}
		
		/// <summary>
		/// Passes itself to the download manager as a callback. While the weapon pack status is not
		/// UpToDate, the trial description and store icon are hidden and Play stays locked.
		/// </summary>
		private void ShowTrialBriefing()
		{
			PlayerWeaponRef weapon = Env.play.reference.Get<PlayerWeaponRef>(_mission.weapon_trial_item.Get_item_id());

			WeaponPower.nonLocalizedText = weapon.power.ToString();

			DownloadManager.Init(ShowTrialBriefing, weapon.pack_id, _mission.weapon_trial_item.icon_pack_id);
			bool ready = DownloadManager.GetStatus() == DLC.AssetBundlePack.Status.UpToDate;

			MissionDescriptionTextTrial.gameObject.SetActive(ready);
			
			StoreIcon.Init(Env.play.GetStoreItemFor(weapon));
			StoreIcon.gameObject.SetActive(ready);

			StarsPlate.SetCount(weapon);

			MissionDescriptionTitleTrial.nonLocalizedText = Strings.GetString(_mission.weapon_trial_item.Get_lid());

			ScreensManager.Instance.BottomBoard.SetPlayButtonLock(!ready);
		}

		public override void Init(MissionRef mission, bool cheat)
		{
			_mission = mission;
			_missionStarted = false;
			_cheatMission = cheat;

			var isTrial = _mission.mission_type == MissionType.trial;

			// Layout position 1 is used for trial missions and 0 for regular ones.
			PositionSwitcher.SetPositionNumber(isTrial ? 1 : 0);

			// One argument feeds the title, the full description and both objective strings. It
			// stays empty for objective types not listed below.
			string num = string.Empty;
			switch(_mission.objective)
			{
				case ObjectiveType.KillBoss:
				case ObjectiveType.KillBossOnly:
				case ObjectiveType.KillMinionsThenBoss:
				case ObjectiveType.KillBossThenMinions:
				case ObjectiveType.KillBossWithHeadshot:
					num = Strings.GetString(_mission.lid_boss_name);
					break;
				case ObjectiveType.DestroyObject:
					num = ObjectiveDestroyObject.GetSeparatedPrice(_mission.objective_parameter);
					break;
				case ObjectiveType.PlantBomb:
					// An empty or missing parameter gives "0", and "3" gives "3". Text that is not
					// a whole number makes int.Parse throw here.
					num = "" + (string.IsNullOrEmpty(_mission.objective_parameter) ? 0 : int.Parse(_mission.objective_parameter));
					break;
			}
			MissionDescriptionTitleRegular.nonLocalizedText = Strings.GetStringFormat(mission.lid_name, num);

			var description = Strings.GetStringFormat(mission.lid_description_full, num);
			MissionDescriptionTextRegular.nonLocalizedText = description;
			MissionDescriptionTextTrial.nonLocalizedText = description;

			// The panel can be filled again for another mission, so the previous objective icon is
			// removed first.
			ObjectiveIconOffset.DestroyChilds();

			string iconPathPath = _mission.icon_prefab_path_briefing;

			// The briefing icon is loaded only for regular missions, and only when a prefab path
			// is set.
			if(!string.IsNullOrEmpty(iconPathPath) && !isTrial)
			{
				GameObject prefab = Utils.LoadAndInstantiate(iconPathPath);
				if(prefab != null)
				{
					prefab.PlaceUnder(ObjectiveIconOffset);
				}
			}
			MissionObjectivePrimary.nonLocalizedText = string.Format(mission.objective.ToLocalizedStringBriefing1(), num);
			MissionObjectiveSecondary.nonLocalizedText = string.Format(mission.objective.ToLocalizedStringBriefing2(), num);

			if (isTrial)
			{
				ShowTrialBriefing();
			}
			else
			{
				// Regular missions always unlock Play here; for trial missions ShowTrialBriefing
				// sets the lock from the download status.
				ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
			}

			RegularGroup.SetActive(!isTrial);
			TrialGroup.SetActive(isTrial);

			InitWeapons();

			// Old reward plates are cleared from every slot before the new ones are built.
			RewardPlatesPositions.ForEach(t => t.DestroyChilds());
			// currentPosition is passed by ref to each CreatePlate call, so its value carries over
			// from plate to plate. Plates are tried in the order XP, SC, TC, HC, intel, and a
			// reward with only sc and tc set builds two plates, SC before TC.
			int currentPosition = 0;
			RewardRef reward = Env.play.reference.Find<RewardRef>(mission.reward_id_win);
			if(reward.xp > 0)
			{
				RewardPlate.CreatePlate(ref currentPosition, RewardPlatesPositions, "GUI/Menu/Prefabs/XPRewardPlate", reward.xp);
			}
			if(reward.sc > 0)
			{
				RewardPlate.CreatePlate(ref currentPosition, RewardPlatesPositions, "GUI/Menu/Prefabs/SCRewardPlate", reward.sc);
			}
			if(reward.tc > 0)
			{
				RewardPlate.CreatePlate(ref currentPosition, RewardPlatesPositions, "GUI/Menu/Prefabs/TCRewardPlate", reward.tc);
			}
			if(reward.hc > 0)
			{
				RewardPlate.CreatePlate(ref currentPosition, RewardPlatesPositions, "GUI/Menu/Prefabs/HCRewardPlate", reward.hc);
			}
			if (mission.intel > 0)
			{
				RewardPlate.CreatePlate(ref currentPosition, RewardPlatesPositions, "GUI/Menu/Prefabs/IntelRewardPlate", mission.intel);
			}
			
			_possibleDrop = Env.play.GetPossibleDropForMission(mission).ToList();
			ViewDropButton.SetActive(_possibleDrop.Count > 0);
			
			// Runs only after every reward plate has been created, so the whole set is centered
			// together.
			RewardsCenterer.Center();

			// Animations for high quality

			if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				// Mission briefing title
				var briefingTitleRegular = MissionDescriptionTitleRegular.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>();
				briefingTitleRegular.Setup(0.4f, 0.2f, 0.5f, 0.5f, EasingType.Linear).Pause().Play();

				var briefingTitleTrial = MissionDescriptionTitleTrial.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>();
				briefingTitleTrial.Setup(0.4f, 0.2f, 0.5f, 0.5f, EasingType.Linear).Pause().Play();

				// Mission briefing description text
				var briefingTextRegular = MissionDescriptionTextRegular.gameObject.AddMissingComponent<UIAnimationTypingText>();
				briefingTextRegular.Setup(0.7f, 1, EasingType.Linear).Pause().Play();

				var briefingTextTrial = MissionDescriptionTextTrial.gameObject.AddMissingComponent<UIAnimationTypingText>();
				briefingTextTrial.Setup(0.7f, 1, EasingType.Linear).Pause().Play();
				
				// Mission briefing title horizontal line
				var briefingTitleLine = MissionLine.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>();
				briefingTitleLine.Setup(new Vector2(0.1f, 1), new Vector2(1, 1), 0.3f, 0.3f, EasingType.Linear).ForcePlay();

				// Mission objective text
				var briefingObjectRequirementsPrimaryText = MissionObjectivePrimary.gameObject.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>();
				UIAnimationPresets.SetupPresetSmallBlink(briefingObjectRequirementsPrimaryText).Setup(1.0f, 0.3f, EasingType.Linear).ForcePlay();

				var briefingObjectRequirementsSecondaryText = MissionObjectiveSecondary.gameObject.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>();
				UIAnimationPresets.SetupPresetSmallBlink(briefingObjectRequirementsSecondaryText).Setup(1.2f, 0.3f, EasingType.Linear).ForcePlay();
			}
		}

		/// <summary>
		/// Ignored once Fight has run for this briefing. Otherwise the warning dialog is shown only
		/// when the vault check and the tutorial flag both allow it.
		/// </summary>
		public override void OnPlayButton()
		{
			if(_missionStarted)
				return;

			if(RewardOverhelmsBaseCapacity() && TutorialProps.CanShowBaseOverhelmWarning)
			{
				ShowBaseOverhelmWarningDialog();
			}
			else
			{
				Fight();
			}
		}

		public void OnViewDrop()
		{
			if (_possibleDrop.Count > 0)
			{
				DropDialog.Create(_possibleDrop, Strings.GetString("LID_POSSIBLE_DROP"));
			}
		}

		/// <summary>
		/// Warns only when the reward exists, gives third currency, and base upgrades remain. Free
		/// space is the initial vault cap minus the currency already held. With cap 1000, 800 held
		/// and a setting of 50, the limit ratio is 1.5: a tc of 400 gives 400/200 = 2 and warns,
		/// while 250 gives 1.25 and does not. A free space of zero or less always warns and also
		/// avoids dividing by zero.
		/// </summary>
		private bool RewardOverhelmsBaseCapacity()
		{
			var reward = Env.play.reference.Find<RewardRef>(_mission.reward_id_win);
			var playRules = Env.play.rules;
			float vaultCap = playRules.GetInitBaseParameter(BaseUpgradeRef.Type.vault_cap) - playRules.gameState.Inventory.ThirdCurrency;
			bool allUpgradesCompleted = Env.play.AreAllUpgradesCompleted<BaseUpgradeRef>();

			return reward != null && reward.tc > 0 && !allUpgradesCompleted
			       && (vaultCap <= 0 || reward.tc / vaultCap > 1 + playRules.reference.GetInt("tc_reward_overwhelm_percent_to_warn") * 0.01f);
		}

		/// <summary>
		/// The attack choice runs Fight. The upgrade choice opens the upgrades screen for the
		/// equipped base, so the mission is not started.
		/// </summary>
		private void ShowBaseOverhelmWarningDialog()
		{
			System.Action onAllUpgrades = () => 
				ScreensManager.Instance.SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor()), false);
				
			GirlStandardDialog.Create(
				Strings.GetString("LID_TC_OVERWHELM_TITLE"),
				Strings.GetString("LID_TC_OVERWHELM_TEXT"),
				Strings.GetString("LID_TC_OVERWHELM_ATTACK"),
				Fight,
				Strings.GetString("LID_TC_OVERWHELM_UPGRADE"),
				onAllUpgrades
				);
		}
		
		/// <summary>
		/// Weapons come from the first room wave set only. The assertions expect exactly two
		/// weapons, which go left and right.
		/// </summary>
		private void InitWeapons()
		{
			Assertion.Check(_mission.room_wave_sets.Count > 0);
			WeaponType[] weaponsInBriefing = _mission.room_wave_sets[0].GetAvailableWeapons();
			Assertion.Check(weaponsInBriefing.Length == 2);

			InitWeapon(weaponsInBriefing[0], LeftWeaponParent, ref _leftWeaponPlate);
			InitWeapon(weaponsInBriefing[1], RightWeaponParent, ref _rightWeaponPlate);
		}

		/// <summary>
		/// Destroys the plate built by the previous call, then searches the equipped weapons in
		/// order and takes the first one of the requested type. If a weapon is found, a filled
		/// plate shows it; otherwise an empty plate shows just the weapon type.
		/// </summary>
		private void InitWeapon(WeaponType type, Transform parent, ref GameObject plate)
		{
			if(plate != null)
			{
				GameObject.DestroyImmediate(plate);
				plate = null;
			}

			List<string> equippedWeaponIds = Env.play.rules.gameState.Inventory.GetEquippedWeaponIds().ToList();

			PlayerWeaponRef ownedWeapon = null;
			foreach(string id in equippedWeaponIds)
			{
				PlayerWeaponRef pw = Env.play.reference.Get<PlayerWeaponRef>(id);
				if(pw.type == type)
				{
					ownedWeapon = pw;
					break;
				}
			}

			if(ownedWeapon != null)
			{
				plate = Utils.Instantiate(WeaponPlatePrefab);
				WeaponPlate plateScript = plate.GetComponent<WeaponPlate>();
				plateScript.Init(ownedWeapon);
				plateScript.OnActivate();
			}
			else
			{
				plate = Utils.Instantiate(WeaponPlateEmptyPrefab);
				WeaponPlateEmpty plateScript = plate.GetComponent<WeaponPlateEmpty>();
				plateScript.Init(type);
			}
		
			plate.PlaceUnderAndApplyLayer(parent);
		}

		private void Fight()
		{
			// Set before anything else, so re-entry through the dialog or the Play button is
			// blocked.
			_missionStarted = true;

			ScreensManager.StartFrom<PVECampaignScreen>();
			PVECampaignScreen.LastTimeSidePanelWasShown = false;
			// The start message is sent before the tutorial check. A tutorial-driven start only
			// notifies the tutorial and returns, without building or starting the game.
			GameMessenger.Get<MessageMissionStarted>().Send(_mission.id);

			if(TutorialProps.MissionStartedByTutorial(_mission.id))
			{
				GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Send();
				return;
			}

			PrototypeGame.Mission = MissionDescriptor.CreatePVE(_mission);
			PrototypeGame.Start();
		}
	}
}
