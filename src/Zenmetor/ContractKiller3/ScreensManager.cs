/*
 * Runs the menu's screen navigation: one screen at a time is loaded from a prefab, placed under
 * GUIParent and wired to the top and bottom boards, while a stack of replay actions drives back
 * navigation. Start picks the first screen, either one queued earlier through StartFrom or the
 * landing screen, and starts the menu music. Each switch closes the old screen, builds the new
 * one, records an action that repeats the same switch, and then offers popups. Finished timed
 * upgrades are checked at start and whenever a watchdog item expires, and each check shows at most
 * one completion dialog.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class ScreensManager : MonoBehaviour, MessageWatchdogItemExpired.ISubscriber
	{
		/// <summary>
		/// When false, SwitchTo raises an assertion and returns without changing the screen.
		/// </summary>
		public bool IsSwitchEnabled = true;

		private void Start()
		{
			Instance = this;

			_switchActions = new Stack<Action>();

			SoundManager.SoundManager.Instance.ResumeSoundSystem(0.5f);
			if (MenuMusicID != string.Empty)
			{
				_menuMusic = SoundManager.SoundManager.Instance.GetEffectInstance(MenuMusicID);
				_menuMusic.Play();
			}

			// A start screen queued by StartFrom is used once and then cleared, so later starts
			// fall back to the landing screen.
			if (Env.staticData.StartScreenType != null)
			{
				// Pushing the landing switch first puts it under the start screen in history, so
				// back leads to the landing screen. This does not apply if the start screen has no
				// back button, because that clears the history.
				if (Env.staticData.StartScreenType != typeof(LandingScreen))
				{
					_switchActions.Push(SwitchTo<LandingScreen>);
				}

				SwitchTo(Env.staticData.StartScreenType, Env.staticData.StartScreenOnInit, false);

				Env.staticData.StartScreenType = null;
				Env.staticData.StartScreenOnInit = null;
			}
			else
			{
				SwitchTo<LandingScreen>();
			}

			LoadingScreen.HideImmediately();

			if (!TutorialProps.InProgress)
				Env.netflow.EnableAutoResolver();

			CheckUpgradeFinished();
			Env.play.CheckAndProcessPendingVIPEventRewards();
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			Env.supplyCollector.UpdateSupplyCount();
			_upgradeFinishedPopupShowed = false;
		}

		private void Update()
		{
			// Pending deep links are checked once per frame.
			if (Env.deepLinking.HaveLink)
			{
				Env.deepLinking.ProcessLink();
			}
		}

		private void OnDestroy()
		{
			// Teardown errors are logged rather than rethrown.
			try
			{
				if (_menuMusic != null)
				{
					_menuMusic.Stop();
					_menuMusic = null;
				}

				GameMessenger.UnsubscribeFromAll(this);
				Instance = null;
			}
			catch (Exception ex)
			{
				ADebug.LogError("DDD: ScreensManager.onDestroy -> " + ex);
			}
		}

		public void OnWatchdogItemExpired(string itemId)
		{
			CheckUpgradeFinished();
		}

		public void GoBack()
		{
			// Needs at least two entries: the top is the current screen's own action, and the one
			// below it repeats the switch to the previous screen. Invoking that action calls
			// SwitchTo, which pushes it again, so the stack ends one entry shorter than before.
			if (!IsGoingBackAvailable()) return;

			_switchActions.Pop();   // remove current screen action

			LangUtils.InvokeEvent(_switchActions.Pop());
		}

		public void SwitchTo<T>() where T : BaseScreen
		{
			SwitchTo<T>(null);
		}
		public void SwitchTo<T>(Action<BaseScreen> onInit) where T : BaseScreen
		{
			SwitchTo<T>(onInit, false);
		}
		public void SwitchTo<T>(Action<BaseScreen> onInit, bool withTransition) where T : BaseScreen
		{
			SwitchTo(typeof(T), onInit, withTransition);
		}

		/// <summary>
		/// Order matters here. The old screen is captured for the transition before it is closed.
		/// onInit runs on the new screen before the boards read its properties and before OnOpened.
		/// History is updated before the back button is offered.
		/// </summary>
		public void SwitchTo(Type screenType, Action<BaseScreen> onInit, bool withTransition)
		{
			Assertion.Check(IsSwitchEnabled, "Can't switch screen now");
			if (!IsSwitchEnabled) return;

			// Transitions are dropped when the quality level turns UI animations off, meaning
			// uiAnimationsLod is zero or below.
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod <= 0)
			{
				withTransition = false;
			}

			if (withTransition) MaskTransitionEffect.CaptureScreen();

			var playhavenStoreWasOpened = false;

			if (_screen != null)
			{
				// Leaving a purchasing screen for one that is not closes the store; moving between
				// two purchasing screens keeps it open.
				playhavenStoreWasOpened = _screen is IPurchaisingScreen;
				CloseCurrentScreen();
			}

			_screen = UIElement.Create<BaseScreen>(PATH_TO_SCREENS + screenType.Name);
			Utils.PlaceUnderAndApplyLayer(_screen.gameObject, GUIParent);

			Assertion.Check(_screen != null);

			var playhavenStoreWillBeOpened = _screen is IPurchaisingScreen;
			if (playhavenStoreWasOpened && !playhavenStoreWillBeOpened)
			{
				Env.playhaven.StoreClose();
			}

			_screen.gameObject.SetActive(true);

			if (onInit != null) onInit(_screen);

			// A screen without a back button becomes the root: earlier history is dropped, so
			// GoBack cannot go past it.
			if (!_screen.HasBackButton)
			{
				_switchActions.Clear();
			}

			// base action for setting this screen
			Action action = () =>
			{
				// Replaying repeats the switch with the same onInit and transition flag; GoBack
				// invokes these actions.
				SwitchTo(screenType, onInit, withTransition);
			};

			_switchActions.Push(action);

			Action goBackAction = null;
			// TopBoard receives null when there is nothing to go back to.
			if (IsGoingBackAvailable())
			{
				goBackAction = GoBack;
			}

			TopBoard.Init(goBackAction, _screen.TopPanelTitle);
			BottomBoard.Reinit(_screen.HasBottomBoard, _screen.Play);
			BottomBoard.Select(_screen.BottomBoardCategory);
			_screen.OnOpened();

			if (withTransition) MaskTransitionEffect.PlayTransition();

			Env.gameAnalytics.NAV__NAVIGATION(_screen.GetScreenName());

			TryToShowPopups();
		}

		public void OnLoadLevel()
		{
			CloseCurrentScreen();
		}

		public BaseScreen GetCurrentScreen()
		{
			return _screen;
		}

		public string GetCurrentScreenName()
		{
			// Needs a current screen; _screen is null until the first switch.
			return _screen.GetScreenName();
		}

		#region private methods

		void CloseCurrentScreen()
		{
			if (_screen != null)
			{
				_screen.OnClosed();
				_screen.Remove();
			}
		}

		bool IsGoingBackAvailable()
		{
			return (_switchActions.Count > 1);
		}

		/// <summary>
		/// Marks a popup as open so CheckUpgradeFinished will not stack another one. A base upgrade
		/// is named with a localized string, and a weapon upgrade by the weapon's localized name.
		/// The first dialog callback opens the upgrades screen for that base or weapon, while the
		/// second only closes; both clear the flag and then run closeAction.
		/// </summary>
		void ShowUpgradeMessagePopup(UpgradeRef upgradeRef, Action closeAction)
		{
			_upgradeFinishedPopupShowed = true;

			var descriptorName = string.Empty;
			PlayerWeaponDescriptor descriptor = null;

			if (upgradeRef is BaseUpgradeRef)
			{
				descriptorName = Strings.GetString("LID_BASE");
			}
			else
			{
				descriptor = Env.player.GetWeapon(upgradeRef.upgradable_item_id);
				descriptorName = descriptor.GetLocalizedName();
			}

			var message = Strings.GetStringFormat("LID_YOUR_{0}_UPGRADE_IS_FINISHED", descriptorName);
			UpgradeCompletedDialog.Create(message, () =>
			{
				if (upgradeRef is BaseUpgradeRef)
				{
					SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor()), false);
				}
				else
				{
					SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(descriptor));
				}
				_upgradeFinishedPopupShowed = false;
				if (closeAction != null) closeAction();
			}, () =>
			{
				_upgradeFinishedPopupShowed = false;
				if (closeAction != null) closeAction();
			});
		}

		/// <summary>
		/// Nothing happens during gameplay or while a completion popup is open. An upgrade counts
		/// as finished when its id is already in the inventory's base or weapon upgrade list. That
		/// id is reached from a timed store item id through the store item's item id. Blank ids and
		/// ids that don't resolve are skipped.
		/// </summary>
		void CheckUpgradeFinished()
		{
			if (Env.flags.Has(EnvFlags.GameplayRunning) || _upgradeFinishedPopupShowed)
			{
				return;
			}

			var recentlyStartedUpgradeItemIds = Env.play.GetUpgradesStartedWithTimer();
			var endedUpgrades = new List<UpgradeRef>();
			for (int i = 0; i < recentlyStartedUpgradeItemIds.Length; i++)
			{
				if (string.IsNullOrEmpty(recentlyStartedUpgradeItemIds[i]))
				{
					continue;
				}

				var storeItem = Env.play.reference.Find<StoreItemRef>(recentlyStartedUpgradeItemIds[i]);
				if (storeItem == null)
				{
					continue;
				}

				var upgrade = Env.play.reference.Find<UpgradeRef>(storeItem.Get_item_id());
				if (upgrade == null)
				{
					continue;
				}

				if (upgrade is BaseUpgradeRef &&
					Env.play.rules.gameState.Inventory.GetBaseUpgrades().Contains(upgrade.id) ||
					upgrade is WeaponUpgradeRef &&
					Env.play.rules.gameState.Inventory.GetWeaponUpgrades().Contains(upgrade.id))
				{
					endedUpgrades.Add(upgrade);
				}
			}

			// closeAction refreshes the list of timed upgrades. When a finished base upgrade is of
			// economy type, it also asks the equipped base to show its end-of-upgrade screen.
			Action closeAction = Env.play.UpdateUpgradesStartedWithTimer;
			var economyUpgrade = endedUpgrades.Find(u => u is BaseUpgradeRef && (u as BaseUpgradeRef).parameter_type == BaseUpgradeRef.Type.economy) as BaseUpgradeRef;
			if (economyUpgrade != null)
			{
				closeAction += () =>
				{
					var baseDescriptor = Env.play.GetEquippedBaseDescriptor();
					baseDescriptor.TryShowEndUpgradedScreen(economyUpgrade);
				};
			}

			foreach (var upgrade in endedUpgrades)
			{
				// A popup is skipped only when the open upgrades screen already shows what was
				// upgraded: the base for a base upgrade, or the same weapon for a weapon upgrade.
				// Example: with the upgrades screen on weapon X, a finished upgrade of weapon Y
				// still shows a popup.
				if (!(_screen is UpgradesScreen) ||
					(_screen is UpgradesScreen &&
						(_screen as UpgradesScreen).infoProvider is BaseDescriptor &&
						upgrade is WeaponUpgradeRef
						||
						(_screen as UpgradesScreen).infoProvider is PlayerWeaponDescriptor &&
						upgrade is BaseUpgradeRef
						||
						(_screen as UpgradesScreen).infoProvider is PlayerWeaponDescriptor &&
						upgrade is WeaponUpgradeRef &&
						(_screen as UpgradesScreen).infoProvider.Ref is PlayerWeaponRef &&
						((_screen as UpgradesScreen).infoProvider.Ref as PlayerWeaponRef).id != upgrade.upgradable_item_id))
				{
					if (!TutorialProps.InProgress)
					{
						ShowUpgradeMessagePopup(upgrade, closeAction);
						// Only the first eligible upgrade gets a dialog in this call, and the
						// refresh waits until that dialog closes.
						return;
					}
				}
			}

			// Reached when no dialog was shown, which includes every case during a tutorial: the
			// list is refreshed and closeAction runs right away.
			Env.play.UpdateUpgradesStartedWithTimer();
			if (closeAction != null) closeAction();
		}

		void TryToShowPopups()
		{
			Env.play.TryToShowLostDronesPopup();
		}

		#endregion

		#region Preload UI

		/// <summary>
		/// True only while PreloadUI runs.
		/// </summary>
		public static bool IsPreloadingUI = false;

		struct PreloadInfo
		{
			public Func<UIElement> createCall;
			public int count;
		}

		/// <summary>
		/// Builds each listed UI element as many times as its count, then removes that batch before
		/// the next entry. At most 50 elements therefore exist at once, which is the upgrade node
		/// plate batch. Example: the first entry creates and then removes one landing screen.
		/// </summary>
		public static void PreloadUI()
		{
			IsPreloadingUI = true;
			PreloadInfo[] menuScreensInfo =
				{
					new PreloadInfo
					{
						createCall = ()=>UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(LandingScreen).Name),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(StoreCategoriesScreen).Name),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(UpgradesScreen).Name),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(PVECampaignScreen).Name),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(EquipmentStoreScreen).Name),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>UIElement.Create<UIElement>(PATH_TO_SCREENS + typeof(StoreScreen).Name),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>CampaignScreenSidePanelBriefing.Create(null),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>CampaignScreenSidePanelWeaponLock.Create(null),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>CampaignScreenSidePanelTimer.Create(null),
						count = 1
					},
					new PreloadInfo
					{
						createCall = ()=>UpgradeNodePlate.Create(),
						count = 50
					},
				};

			var elements = new List<UIElement>(64);
			foreach (var preloadInfo in menuScreensInfo)
			{
				for (int i = 0; i < preloadInfo.count; i++)
				{
					elements.Add(preloadInfo.createCall());
				}
				elements.ForEach(p => p.Remove());
				elements.Clear();
			}
			IsPreloadingUI = false;
		}

		#endregion

		const string PATH_TO_SCREENS = "GUI/Menu/Prefabs/Screens/";
		public Transform GUIParent;
		public TopBoard TopBoard;
		public BottomBoard BottomBoard;

		public string MenuMusicID;

		BaseScreen _screen;
		public static ScreensManager Instance { get; private set; }

		public static void StartFrom<T>() where T : BaseScreen
		{
			StartFrom<T>(null);
		}

		/// <summary>
		/// Stores the screen type and init callback in static data for the next Start to consume;
		/// calling it again before then overwrites the earlier choice.
		/// </summary>
		public static void StartFrom<T>(Action<BaseScreen> onInit) where T : BaseScreen
		{
			Env.staticData.StartScreenType = typeof(T);
			Env.staticData.StartScreenOnInit = onInit;
		}

		public FontProvider FontProvider;

		ISoundEffectInstance _menuMusic;

		public static bool Exists()
		{
			return Instance != null;
		}

		bool _upgradeFinishedPopupShowed;

		/// <summary>
		/// Replay actions, newest on top; after each switch the top entry belongs to the current
		/// screen.
		/// </summary>
		Stack<Action> _switchActions;
	}
}
