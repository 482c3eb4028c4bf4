/*
 * Presents one PvP matchup: the opponent's name, victory points, power, stars, drone and weapon
 * range, the reward for winning and the player's matching weapon power, with a color showing how
 * much stronger the opponent is. Setup takes a find-opponent response and fills the panels, while
 * OnActivate loads the lock duration, the power-difference tables and the player panel. Update
 * counts down a lock timer and sends the player back when it runs out. Finding a new target runs a
 * paid search that calls Setup again. Attacking checks energy, starts the duel on the server or
 * against a walled-garden bot, plays the start-fight animation and then launches the mission.
 */
using Analytics;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AJavaTools;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class PVPMatchupScreen : BaseScreen
	{
		public LabelLocalization RangeTitle;
		public GameObject ShortRangeIcon;
		public GameObject LongRangeIcon;
		public WidgetsCenterer RangeTitleCenterer;

		public LabelLocalization RewardValue;
		public LabelLocalization PlayerName;
		public LabelLocalization PlayerVictoryPointsValue;
		public LabelLocalization PlayerAttackPower;
		public ItemStarsPlate PlayerStarsPlate;
		public StoreBuyButton FindNewTargetButton;
		public GameObject FindNewTargetButtonWithPriceBlock;
		public GameObject FindNewTargetButtonWithoutPriceBlock;
		public LabelLocalization EnemyName;
		public LabelLocalization EnemyVictoryPointsValue;
		public LabelLocalization EnemyAttackPower;
		public LabelLocalization EnemyAttackPowerTitle;
		public LabelLocalization EnemyDrone;
		public ItemStarsPlate EnemyStarsPlate;
		public UISprite PowerBorder;

		public GameObject NoDroneBlock;
		public GameObject HasDroneBlock;
		public StoreItemIcon DroneIcon;
		public LabelLocalization DronePower;
		public ItemStarsPlate DroneStars;
		public LabelLocalization AttackButtonLabel;
		public LabelLocalization AttackButtonText;
		public GameObject AttackWithPrice;
		public GameObject AttackWithoutPrice;

		public UIAnimationAutoPlay NewTargetAnimations;
		public UIAnimationAutoPlay StartFightAnimations;

		public GameObject TimerBlock;
		public LabelLocalization TimerLabel;

		public GameObject Blocker;

		public override string TopPanelTitle
		{
			get
			{
				return "LID_PVP_MATCHUP_SCREEN_TITLE";
			}
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get
			{
				return BottomBoard.Category.None;
			}
		}
		/// <summary>
		/// Called at most once, by the next attack that passes the energy check, and then cleared.
		/// </summary>
		public System.Action OneTimeAttackHandler;

		private Game.Server.Cmd_findOpponent.Response _response;
		private float _menuLockDuration;
		/// <summary>
		/// Seconds left before the matchup expires; a value at or below zero, set as -1 by this
		/// class, means the timer is stopped and hidden.
		/// </summary>
		private float _screenValidLeftTime;
		private CountableItem.Type _currency;
		private int _price;
		private string _mailId;
		/// <summary>
		/// Thresholds of opponent power as a percent of player power, and the colors that
		/// SetupOpponentPanel picks by how many of them are exceeded.
		/// </summary>
		private List<float> _powerDiffPercents;
		private List<string> _powerDiffColors;
		/// <summary>
		/// Set once an attack is under way, so repeated taps on attack or find-next do nothing;
		/// OnActivate clears it for the next visit.
		/// </summary>
		private bool _startingAttack;

		public override bool IsCached()
		{
			return true;
		}

		protected override void OnActivate()
		{
			_startingAttack = false;
			_menuLockDuration = RefUtils.GetFloat(Env.play.reference, "attack_lock_duration_menu");

			_powerDiffPercents = RefUtils.GetListOfFloat(Env.play.reference, "pvp_matchup_power_diff_percents");
			_powerDiffColors = RefUtils.GetListOfString(Env.play.reference, "pvp_matchup_power_diff_colors");

			SetupPlayerPanel();
		}

		public void Setup(Cmd_findOpponent.Response response, string mailId = null)
		{
			_currency = Env.play.rules.GetPvpFindCurrency();
			_price = Env.play.rules.GetPvpFindPrice();
			_mailId = mailId;

			FindNewTargetButton.InitRegular(_currency, _price, 0, OnFindNext);
			// A zero price shows the button without its price block.
			FindNewTargetButtonWithoutPriceBlock.SetActive(_price == 0);
			FindNewTargetButtonWithPriceBlock.SetActive(_price > 0);
			SetupAttackButton();

			_response = response;
			// Without duel data the opponent panel gets an empty room set id and the reward shows
			// 0; otherwise the reward is the vault reward plus the supply reward for a win.
			SetupOpponentPanel(_response.opponentStats, (_response.duelData != null) ? _response.duelData.opponentRoomSetId : string.Empty);
			DuelResultData self = (_response.duelData != null) ? _response.duelData.resultSelf : null;
			SetupRewardPanel((self != null) ? (self.tcVaultRewardWin + self.tcSupplyRewardWin) : 0);
			NewTargetAnimations.Play();

			// No new target is offered against a walled-garden bot or in a revenge, which is
			// marked by a non-empty mail id.
			if (Env.play.rules.GetCurrentWalledGardenBot() != null || IsRevenge())
			{
				FindNewTargetButton.gameObject.SetActive(false);
			}
			else
			{
				FindNewTargetButton.gameObject.SetActive(true);
			}

			UpdateScreenValidTime();
		}

		private void Start()
		{
			NewTargetAnimations.collectedAnimations.ForEach(delegate(Zenmetor.UIAnimation.UIAnimation a)
			{
				a.SetSkipFrame(2);
			});
		}

		private void Update()
		{
			TimerBlock.SetActive(_screenValidLeftTime > 0f);
			// The label shows rounded seconds, so 4.6 seconds left shows 5.
			TimerLabel.nonLocalizedText = Mathf.RoundToInt(_screenValidLeftTime).ToString();

			// The countdown uses RealTime.deltaTime and pauses while any dialog is open.
			if (_screenValidLeftTime > 0f && !Singleton.Instance.AreAnyDialogs())
			{
				_screenValidLeftTime -= RealTime.deltaTime;

				if (_screenValidLeftTime <= 0f)
				{
					// Setting -1 stops the countdown so the expiry dialog is created only once;
					// confirming it goes back a screen.
					_screenValidLeftTime = -1f;
					StandardDialog.CreateOK(Strings.GetString("LID_LOCK_EXPIRED_TITLE"), Strings.GetString("LID_LOCK_EXPIRED_MESSAGE"), new System.Action(ScreensManager.Instance.GoBack));
				}
			}
		}

		public void OnFindNext()
		{
			if (_startingAttack)
			{
				return;
			}

			Env.gameAnalytics.PROG__MATCH_MAKING(false);
			// The wait modal and the disabled auto resolver are undone in both the success
			// callback and the not-enough-money callback.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			// TryToFindOpponent supplies the currency, price and conversion flag to use, which are
			// passed on to FindOpponent.
			Env.play.TryToFindOpponent(delegate(CountableItem.Type currency, int price, bool withConversion)
			{
				Env.play.FindOpponent(null, currency, price, withConversion, delegate(Cmd_findOpponent.Response response)
				{
					OnOpponentFound(response);
					DialogWait.HideModal();
					Env.netflow.EnableAutoResolver();
				});
			}, delegate
			{
				DialogWait.HideModal();
				Env.netflow.EnableAutoResolver();
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason.NOT_ENOUGH_MONEY);
			});
		}

		public void OnAttack()
		{
			Attack(false);
		}

		public void OnAllIn()
		{
			Attack(true);
		}

		private void OnOpponentFound(Cmd_findOpponent.Response response)
		{
			// A response without opponent stats means no opponent was found, and the dialog then
			// sends the player back.
			if (response.opponentStats == null)
			{
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason.NOT_FOUND);
				ShowNotFoundDialog();
			}
			else
			{
				Setup(response, null);
				UpdateScreenValidTime();
			}
		}

		private void UpdateScreenValidTime()
		{
			_screenValidLeftTime = _menuLockDuration;

			// Tutorials and revenges get no time limit.
			if (TutorialProps.InProgress || IsRevenge())
			{
				_screenValidLeftTime = -1f;
			}
		}

		private bool IsRevenge()
		{
			return !string.IsNullOrEmpty(_mailId);
		}

		private void Attack(bool allIn)
		{
			if (_startingAttack)
			{
				return;
			}

			// An all-in costs the full energy maximum and a normal attack costs 1, matching the
			// "1" shown on the priced attack button.
			int cost = allIn ? Env.play.rules.GetMaxEnergy() : 1;

			// Failing the energy check leaves the guard and the timer untouched, so the player can
			// retry after the energy dialog.
			if (!Env.play.rules.CanConsumeEnergy(cost))
			{
				Env.gameAnalytics.PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason.NO_ENERGY);
				EnergyDialog.Create();
				return;
			}

			// The timer is stopped first, so the lock-expired dialog cannot open while the fight
			// is starting.
			_screenValidLeftTime = -1f;
			_startingAttack = true;

			if (OneTimeAttackHandler != null)
			{
				OneTimeAttackHandler();
				OneTimeAttackHandler = null;
			}

			ScreensManager.StartFrom<PVPLandingScreen>();
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();

			// A walled-garden bot needs no server call, so the wait modal is hidden at once;
			// otherwise StartDuel gets the mail id (null unless Setup received one) and the fight
			// starts in its callback.
			if (Env.play.rules.GetCurrentWalledGardenBot() != null)
			{
				DialogWait.HideModal();
				StartCoroutine(StartFightCorutine(GoToPvPBot));
			}
			else
			{
				Env.play.StartDuel(_mailId, allIn, delegate
				{
					DialogWait.HideModal();
					StartCoroutine(StartFightCorutine(GoToPvPOpponent));
				});
			}
		}

		private static bool FreeAttack()
		{
			return TutorialProps.PVPIsFree;
		}

		private void SetupAttackButton()
		{
			if (FreeAttack())
			{
				AttackWithPrice.SetActive(false);
				AttackWithoutPrice.SetActive(true);
			}
			else
			{
				AttackWithPrice.SetActive(true);
				AttackWithoutPrice.SetActive(false);
				AttackButtonLabel.nonLocalizedText = "1";
			}

			AttackButtonText.nonLocalizedText = IsRevenge() ? Strings.GetString("LID_REVENGE") : Strings.GetString("LID_ATTACK");
		}

		private IEnumerator StartFightCorutine(System.Action startAction)
		{
			// An active Blocker means a fight start is already in progress, so a second coroutine
			// stops here; otherwise the Blocker is raised for the rest of the transition.
			if (Blocker.activeSelf)
			{
				yield break;
			}

			Blocker.SetActive(true);

			DisableCaching();

			StartFightAnimations.Play();

			// startAction runs only after the start-fight animation finishes, checked at each end
			// of frame.
			while (StartFightAnimations.IsPlaying())
			{
				yield return new WaitForEndOfFrame();
			}

			startAction();

			yield return null;
		}

		private void ShowNotFoundDialog()
		{
			StandardDialog.CreateOK(Strings.GetString("LID_CANNOT_FIND_OPPONENT_TITLE"), Strings.GetString("LID_CANNOT_FIND_OPPONENT_MESSAGE"), new System.Action(ScreensManager.Instance.GoBack));
		}

		private void GoToPvPOpponent()
		{
			// Builds the mission from the stored response, including the opponent's base upgrades,
			// drone, weapons and weapon upgrades.
			List<BaseUpgradeRef> upgradesRef = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, _response.opponentStats.baseData.Upgrades, _response.opponentStats.baseData.UnitSetId);
			
			BaseDescriptor baseDescriptor = new BaseDescriptor((_response.duelData != null) ? _response.duelData.opponentRoomSetId : string.Empty, _response.opponentStats.baseData.UnitSetId, upgradesRef
				,_response.opponentStats.level);
			PrototypeGame.Mission = MissionDescriptor.CreatePVP(baseDescriptor, _response.opponentStats.drone, _response.opponentStats.weapons, _response.opponentStats.weaponUpgrades, false);
			Env.gameAnalytics.PROG__MISSION_STARTED__PVP(_response.opponentStats.victoryPoints);
			PrototypeGame.Start();
		}

		private void GoToPvPBot()
		{
			// The bot mission uses no base upgrades, no drone and no weapon upgrades, plus the
			// current bot's id.
			BaseDescriptor baseDescriptor = new BaseDescriptor(_response.duelData != null ? _response.duelData.opponentRoomSetId : string.Empty, _response.opponentStats.baseData.UnitSetId, new List<BaseUpgradeRef>(),_response.opponentStats.level);
			PrototypeGame.Mission = MissionDescriptor.CreatePVPWalledGarden(baseDescriptor, DroneType.none.ToString(), _response.opponentStats.weapons, new List<string>(), Env.play.rules.GetCurrentWalledGardenBot().id);
			PrototypeGame.Start();
		}

		private void SetupPlayerPanel()
		{
			PlayerName.nonLocalizedText = Env.play.rules.gameState.nickname;
			PlayerVictoryPointsValue.nonLocalizedText = Env.play.rules.gameState.pvpWinPoints.ToString();
		}

		private void SetupOpponentPanel(OpponentStats opponentStats, string opponentRoomSetId)
		{
			Env.staticData.OpponentName = opponentStats.name;
			EnemyName.nonLocalizedText = opponentStats.name;
			EnemyVictoryPointsValue.nonLocalizedText = opponentStats.victoryPoints.ToString();
			EnemyDrone.nonLocalizedText = opponentStats.drone;
			BaseUnitSetRef baseUnitSetRef = Env.play.reference.Get<BaseUnitSetRef>(opponentStats.baseData.UnitSetId);
			BaseRoomSetRef baseRoomSetRef = Env.play.reference.Get<BaseRoomSetRef>(opponentRoomSetId);
			// The range comes from the first wave set of the opponent's room set: Assault as its
			// Weapon1 means short range, anything else long. First throws on an empty list.
			WeaponType myWeapon = baseRoomSetRef.roomSets.First<RoomWaveSet>().Weapon1;
			bool isShort = (myWeapon == WeaponType.Assault);
			List<BaseUpgradeRef> upgradesRef = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, opponentStats.baseData.Upgrades, baseUnitSetRef.id);
			BaseDescriptor baseDescriptor = new BaseDescriptor(opponentRoomSetId, opponentStats.baseData.UnitSetId, upgradesRef);
			int opponentPower = 0;
			PVPWalledGardenBotRef bot = Env.play.rules.GetCurrentWalledGardenBot();

			// A walled-garden bot shows its fixed power and one star; otherwise power and tier
			// come from the opponent's base with its upgrades.
			if (bot == null)
			{
                opponentPower = Mathf.RoundToInt(baseDescriptor.power);
            }
			else
			{
                opponentPower = bot.power;
			}

            EnemyAttackPower.nonLocalizedText = opponentPower.ToString();
            EnemyStarsPlate.SetCount((bot != null) ? 1f : baseDescriptor.Tier);
			SetupRangePanel(isShort);
			SetupEnemyDrone(opponentStats.drone);

			// The player's power comes from the stronger of the two equipped weapons for that
			// range: Assault or DoubleBarrier when short, Distance or Transpolar when long. The
			// first is kept when the second is missing or weaker, and a tie picks the second.
			PlayerWeaponRef firstWeapon = Env.play.rules.GetEquippedWeaponByType((!isShort) ? WeaponType.Distance : WeaponType.Assault);
			PlayerWeaponRef secondWeapon = Env.play.rules.GetEquippedWeaponByType((!isShort) ? WeaponType.Transpolar : WeaponType.DoubleBarrier);
			PlayerWeaponRef selectedWeapon = (secondWeapon == null || Env.play.GetPower(firstWeapon) > Env.play.GetPower(secondWeapon)) ? firstWeapon : secondWeapon;

			int myPower = Env.play.GetPower(selectedWeapon);
			PlayerAttackPower.nonLocalizedText = myPower.ToString();
			PlayerStarsPlate.SetCount(selectedWeapon);

			// The opponent's power as a percent of the player's picks the color: the index of the
			// last threshold it exceeds, plus one, indexes the colors, so 0 means none was
			// exceeded. For example, thresholds 80 and 120 with powers 150 and 100 give 150, index
			// 1, color 2; powers 50 and 100 give 50, index -1, color 0.
			float hardPercent = opponentPower * 100f / myPower;
			int diffID = _powerDiffPercents.FindLastIndex((float p) => hardPercent > p);
			string colorHex = _powerDiffColors[Mathf.Clamp(diffID + 1, 0, _powerDiffColors.Count)];
			Color colorParsed = NGUIText.ParseColor(colorHex);
			PowerBorder.color = colorParsed;
			EnemyName.label.color = colorParsed;
			EnemyAttackPowerTitle.label.color = colorParsed;
			EnemyAttackPower.label.color = colorParsed;
		}

		private void SetupRewardPanel(int currency)
		{
			RewardValue.nonLocalizedText = currency.ToString();
		}

		private void SetupRangePanel(bool shortRange)
		{
			ShortRangeIcon.SetActive(shortRange);
			LongRangeIcon.SetActive(!shortRange);
			RangeTitle.nonLocalizedText = shortRange ? Strings.GetString("LID_SHORT_RANGE_ASSAULT") : Strings.GetString("LID_LONG_RANGE_ASSAULT");
			RangeTitleCenterer.Center();
		}

		private void SetupEnemyDrone(string droneId)
		{
			StoreItemRef storeItemRef = Env.play.GetStoreItemForDrone(droneId);
			// A drone id with no store item shows the no-drone block and leaves the icon, stars
			// and power as they were.
			HasDroneBlock.SetActive(storeItemRef != null);
			NoDroneBlock.SetActive(storeItemRef == null);

			if (storeItemRef != null)
			{
				DroneIcon.Init(storeItemRef);
				DroneStars.SetCount(storeItemRef.item);
				DronePower.nonLocalizedText = Env.play.GetShownPower(storeItemRef.item).ToString();
			}
		}
	}
}
