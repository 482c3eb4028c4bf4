/*
 * Drives the home screen. It shows one plate per displayed weapon type, split between two tabs,
 * and a supply meter that the player collects crystals from. It also shows the equipped base's
 * icon and stats, and badges for supply, more games and help notifications. OnActivate rebuilds
 * the weapon plates, restores the last tab, refreshes every panel, and subscribes to supply and
 * base-upgrade messages and to help notification counts. OnDeactivate unsubscribes from all of
 * them, and OnDestroy does so too. Collection goes through OnCollectFausets, which guards against
 * repeat taps until OnSupplyChanged reports the new supply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;
using Zenmetor.ContractKiller3.GUI;

namespace Zenmetor.ContractKiller3
{
    public class LandingScreen : BaseScreen, MessageSupplyChanged.ISubscriber, Message.ISubscriber, MessageBaseUpgraded.ISubscriber
    {
        /// <summary>
        /// Frames Update counts down before _initialized is set while the tutorial is in progress;
        /// otherwise the count starts at zero and the first Update sets it.
        /// </summary>
        const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;
        
        public GameObject WeaponPlatePrefab;
        public GameObject WeaponPlateEmptyPrefab;
        public LabelLocalization NetworkStatus;
        public GameObject MoreGamesButton;
        public GameObject WeaponPanel;
        public Transform WeaponPositionLeft;
        public Transform WeaponPositionRight;
        public UISlider faucetsBar;
        public LabelLocalization faucetsCountLabel;
        public LabelLocalization perHourSpeedLabel;
        public Transform baseIconOffset;
        public LabelLocalization BaseNameLabel;
        public LabelLocalization BaseTierLabel;
        public ItemStarsPlate BaseStarsPlate;
        public UIButton BaseUpgradeButton;
        public LabelLocalization BasePowerLabel;
        public LimitedTimeOfferPlate LTOPlate; 
        public GameObject SpecialEventPlate;
        public GameObject SupplyBadge;
        public LabelLocalization SupplyBadgeLabel;
        public GameObject MoreGamesBadge;
        public LabelLocalization MoreGamesBadgeLabel;
        public GameObject HelpShiftBadge;
        public LabelLocalization HelpShiftBadgeLabel;
        public GameObject ThirdCurrencyIcon;
        
        /// <summary>
        /// Each type gets exactly one plate, full or empty, whenever OnActivate rebuilds them;
        /// Select expects a plate for every type listed here.
        /// </summary>
        static private readonly List<WeaponType> DisplayedTypes = new List<WeaponType>{
            WeaponType.Assault, WeaponType.Sniper, WeaponType.Energy, WeaponType.Heavy
        };

        TabControl _tabControl;
        /// <summary>
        /// Remembered across activations so OnActivate reselects the same tab; null means the first
        /// tab is used.
        /// </summary>
        TabButton _lastSelectedTabButton;
        List<BaseWeaponPlate> _weaponPlates = new List<BaseWeaponPlate>();
        /// <summary>
        /// Set when a collect request is sent and cleared by OnSupplyChanged, so taps between the
        /// two send nothing.
        /// </summary>
        bool _isWaitingCollect = false;
        BaseDescriptor _baseDescription;
        GameObject _weaponTypeIcon;
        /// <summary>
        /// A callback run once by the next collect tap, then cleared.
        /// </summary>
        Action _oneTimeCollectAction;
        int _framesBeforeInit = 0;
        bool _initialized = false;

        MoreGamesService _serviceType;

        public override string TopPanelTitle
        {
            get { return "LID_LANDING_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.Home; }
        }

        public override bool IsCached()
        {
            return true;
        }

        protected override void OnActivate()
        {
            Env.playTime.ResetTimeScale();

            SupplyBadgeLabel.nonLocalizedText = "!";

            // Plates are rebuilt only once game services have started; until then the previous
            // plates, if any, stay as they are.
            if (Env.flags.Has(EnvFlags.GameServicesStarted))
            {
                List<string> ids = Env.play.rules.gameState.Inventory.GetEquippedWeaponIds().ToList();
                foreach (WeaponType type in DisplayedTypes)
                {
                    // The old plate for this type is detached before DestroyImmediate and removed
                    // from the list, so GetPlateForType cannot return it after the new one is
                    // added.
                    BaseWeaponPlate currPlate = GetPlateForType(type);
                    if (currPlate != null)
                    {
                        _weaponPlates.Remove(currPlate);
                        currPlate.gameObject.transform.parent = null; 
                        DestroyImmediate(currPlate.gameObject);
                    }
                    PlayerWeaponRef equipedWeaponRef = null;
                    // The first equipped weapon id of this type wins; with none equipped an empty
                    // plate for the type is made instead.
                    foreach (string id in ids)
                    {
                        PlayerWeaponRef weaponRef = Env.play.reference.Get<PlayerWeaponRef>(id);
                        if (weaponRef.type == type)
                        {
                            equipedWeaponRef = weaponRef;
                            break;
                        }
                    }
                    GameObject weaponPlateGo = null;
                    if (equipedWeaponRef != null)
                    {
                        weaponPlateGo = Utils.Instantiate(WeaponPlatePrefab); // see NOTE in WeaponPlate.cs for why this isn't using .Instantiate<WeaponPlate>()
                        WeaponPlate weaponPlateCmp = weaponPlateGo.GetComponent<WeaponPlate>();
                        weaponPlateCmp.Init(equipedWeaponRef);
                        weaponPlateCmp.OnActivate();
                        _weaponPlates.Add(weaponPlateCmp);
                    }
                    else
                    {
                        weaponPlateGo = Utils.Instantiate(WeaponPlateEmptyPrefab);
                        WeaponPlateEmpty weaponPlateCmp = weaponPlateGo.GetComponent<WeaponPlateEmpty>();
                        weaponPlateCmp.Init(type);
                        _weaponPlates.Add(weaponPlateCmp);
                    }

                    // Sniper and Energy plates go under the left position, Assault and Heavy under
                    // the right one.
                    Utils.PlaceUnderAndApplyLayer(weaponPlateGo, GetPositionForWeaponType(type));

                }
            }

            // Selecting here runs Select through the tab control's event (wired in Awake), which
            // shows only that tab's plates.
            _tabControl.SelectItem(_lastSelectedTabButton ?? _tabControl.Items.FirstOrDefault(), true, true);

            string moreServiceStr = RefUtils.GetString(Env.play.reference, "more_games_service");
            // Enum.Parse throws if the reference string is not a MoreGamesService name. The value
            // must be set before SetMoreGamesNotification and OpenMoreGames read it.
            _serviceType = (MoreGamesService) Enum.Parse(typeof (MoreGamesService), moreServiceStr);

            MoreGamesButton.SetActive(AIAP_Wrapper.Instance.IsSupported(StoreCapability.ShowMoreGames));

            // The weapon panel's slide and fade-in play only when the quality setting allows UI
            // animations.
            if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
            {
                NGUITools.AddMissingComponent<UIAnimationMoveHere>(WeaponPanel)
                    .Setup(1500, 0.0f, 0.0f, 0.5f)
                    .SetSkipFrame(2)
                    .ForcePlay();
                NGUITools.AddMissingComponent<UIAnimationAlphaPanel>(WeaponPanel)
                    .Setup(0.5f, 1.0f, 0.4f, 0.3f, Interpolators.EasingType.Linear)
                    .SetSkipFrame(2)
                    .ForcePlay();
            }

            // Each handler is called once before subscribing, so the panels show current values
            // even if no message arrives.
            OnSupplyChanged();
            GameMessenger.Get<MessageSupplyChanged>().Subscribe(this);

            OnBaseUpgraded();
            GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);

            SetHelpShiftNotification(Env.helpShift.NotificationsCount);
            Env.helpShift.onNotificationsChangeCount += SetHelpShiftNotification;

            SetMoreGamesNotification();

            Env.offers.TryShowLimitedTimeOfferPopup();
            Env.play.TryToShowCVAOffer();
            Env.play.TryToShowPresentationEarlyUnlockPopup();
            LTOPlate.Refresh();

            _initialized = false;
            _framesBeforeInit = 0;
            // During the tutorial, initialization is delayed by FRAMES_BEFORE_INIT_IN_TUTORIAL
            // frames; see Update.
            if (TutorialProps.InProgress)
            {
                _framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
            }

            NGUIExtensions.SetEnabled(BaseUpgradeButton, !TutorialProps.BaseUpgradeLocked);
            ASocial_Wrapper.Instance.AndroidGameServices.InitASocialButtons();
            ASocial_Wrapper.Instance.AndroidGameServices.CheckASocialButtonStates();
        }

        protected override void OnDeactivate()
        {
            Env.helpShift.onNotificationsChangeCount -= SetHelpShiftNotification;
            // Removes this screen from the supply and base-upgrade message subscriptions made in
            // OnActivate.
            GameMessenger.UnsubscribeFromAll(this);
        }

        void OnDestroy()
        {
            ASocial_Wrapper.Instance.AndroidGameServices.DestroyASocialButtons();
            // Repeats the unsubscription in case the screen is destroyed while active.
            OnDeactivate();
        }

        public void OnSupplyChanged()
        {
            // Clearing the flag here re-enables OnCollectFausets once the collector reports the
            // result.
            _isWaitingCollect = false;
            UIAnimationPresets.SetValueAndAnimate(faucetsBar, Env.supplyCollector.supplyPercent);
            faucetsCountLabel.nonLocalizedText = string.Format("{0}/{1}", Env.supplyCollector.collectedCount, Env.supplyCollector.supplyCap);
            perHourSpeedLabel.nonLocalizedText = string.Format("{0}", Env.supplyCollector.supplyRestoreSpeed);

            // The badge shows only when supply is full and the tutorial has not locked the collect
            // promotion.
            SupplyBadge.SetActive(Env.supplyCollector.full && !TutorialProps.CollectSupplyPromotionLocked);
        }

        public void OnBaseUpgraded()
        {
            _baseDescription = Env.play.GetEquippedBaseDescriptor();

            if (baseIconOffset != null)
            {
                Transform baseIcon = baseIconOffset.childCount > 0 ? baseIconOffset.GetChild(0) : null;
                // The icon child's name records its tier, so a new icon is loaded only when the
                // tier changes, e.g. from "tier2" to "tier3"; otherwise the existing one is kept.
                if (baseIcon == null || baseIcon.name != "tier" + _baseDescription.UpgradeTier)
                {
                    if (baseIcon != null)
                    {
                        Destroy(baseIcon.gameObject);
                    }
                    // The new icon's local transform is reset so it sits exactly at
                    // baseIconOffset.
                    baseIcon = Utils.LoadAndInstantiate(_baseDescription.GetUpgradeIconPath()).transform;
                    baseIcon.parent = baseIconOffset;
                    baseIcon.localPosition = Vector3.zero;
                    baseIcon.localRotation = Quaternion.identity;
                    baseIcon.localScale = Vector3.one;
                    baseIcon.name = "tier" + _baseDescription.UpgradeTier;
                }
                
                // Tapping the icon opens BaseCategoriesScreen only while the tutorial leaves base
                // upgrades unlocked; when locked its button is disabled and its click handler
                // cleared.
                baseIcon.GetComponentInChildren<UIButton>().enabled = !TutorialProps.BaseUpgradeLocked;
                if (!TutorialProps.BaseUpgradeLocked)
                {
                    baseIcon.GetComponentInChildren<BaseIconButton>().SetOnClick(OnClick);
                }
                else
                {
                    baseIcon.GetComponentInChildren<BaseIconButton>().SetOnClick(null);
                }
            }

            BaseNameLabel.nonLocalizedText = _baseDescription.GetLocalizedName();
            BaseTierLabel.nonLocalizedText = _baseDescription.GetTierName();
            BasePowerLabel.nonLocalizedText = Env.play.GetPower(_baseDescription).ToString();
            BaseStarsPlate.SetCount(_baseDescription.Tier);
        }

        void OnClick()
        {
            ScreensManager.Instance.SwitchTo<BaseCategoriesScreen>();
        }

        public void Select(TabButton button)
        {
            _lastSelectedTabButton = button;

            // Shows the two types mapped to the button and hides the other two.
            List<WeaponType> types = GetWeaponTypesForButton(button.gameObject.name);
            foreach (WeaponType type in DisplayedTypes)
            {
                BaseWeaponPlate plate = GetPlateForType(type);
                Assertion.Check(plate != null);
                // Setting a plate inactive hides it without destroying it, so switching tabs keeps
                // every plate.
                plate.gameObject.SetActive(types.Contains(type));
            }
        }

        public BaseWeaponPlate GetPlateForType(WeaponType type)
        {
            foreach (BaseWeaponPlate currPlate in _weaponPlates)
            {
                if (currPlate.WeaponType == type)
                {
                    return currPlate;
                }
            }
            return null;
        }

        public void SetOneTimeCollectAction(Action oneTimeCollectAction)
        {
            _oneTimeCollectAction = oneTimeCollectAction;
        }

        void Update()
        {
            if(!_initialized)
            {
                // Decrements each frame until it reaches zero or below. Starting at 5,
                // _initialized becomes true on the fifth Update; starting at 0, on the first.
                if(--_framesBeforeInit <= 0)
                {
                    _initialized = true;
                }
            }
        }

        Transform GetPositionForWeaponType(WeaponType type)
        {
            switch (type)
            {
                case WeaponType.Sniper:
                case WeaponType.Energy:
                    return WeaponPositionLeft;
                default:
                    return WeaponPositionRight;
            }
        }

        List<WeaponType> GetWeaponTypesForButton(string buttonName)
        {
            // "ButtonPrimary" pairs Sniper (left) with Assault (right); any other button name
            // pairs Energy (left) with Heavy (right).
            switch(buttonName)
            {
                case "ButtonPrimary":
                    return new List<WeaponType>()
                    {
                        WeaponType.Sniper, WeaponType.Assault
                    };
                default:
                    return new List<WeaponType>()
                    {
                        WeaponType.Energy, WeaponType.Heavy
                    };
                }
        }

        void PlaySupplyCollectAnimation(int crystals)
        {
            // Caps the icon count at 10. Nothing plays when the quality setting disables UI
            // animations.
            crystals = Mathf.Min(crystals, 10); // avoid too many animations

            if(Env.qualitySettings.Quality.currentQuality.uiAnimationsLod <= 0) return;

            Transform from = ScreensManager.Instance.TopBoard.transform;
            GameObject to = ScreensManager.Instance.TopBoard.ThirdCurrencyIcon;

            // Both end points are converted into the top board's local space, because the icons
            // are placed under it.
            Vector3 fromPoint = from.InverseTransformPoint(ThirdCurrencyIcon.transform.position);
            Vector3 toPoint = from.InverseTransformPoint(to.transform.position);

            // Spreads the start delays over one second: 5 icons give a step of 1/4, i.e. delays 0,
            // 0.25, 0.5, 0.75, 1.0. One icon divides by 1, giving a single delay of 0.
            float delta = Mathf.Min(1.0f / Mathf.Max(crystals - 1, 1));

            for (int i = 0; i < crystals; ++i)
            {
                float delay = i*delta;
                // Each icon is a copy of the top board's currency icon, so it looks like the
                // target it flies to.
                GameObject icon = Instantiate(to) as GameObject;
                Utils.PlaceUnder(icon, from);
                icon.AddComponent<UIAnimationMoveAbsolute>()
                    .Setup(fromPoint, toPoint, delay + 0.1f, 0.8f, Interpolators.EasingType.ExponentialOut)
                    .Play();

                icon.AddComponent<UIAnimationScaleAbsolute>()
                    .Setup(1.25f, 1.0f, delay + 0.1f, 0.8f)
                    .Play();

                // The icon fades in over 0.2s at its delay, then moves and shrinks from 1.25x over
                // 0.8s starting 0.1s later.
                icon.AddComponent<UIAnimationAlpha>()
                    .Setup(0.0f, 1.0f, delay, 0.2f, Interpolators.EasingType.Linear)
                    .Play();

                // This fade-out starts 0.7s after the icon's delay and destroys the icon when it
                // finishes.
                icon.AddComponent<UIAnimationAlpha>()
                    .Setup(1.0f, 0.0f, 0.0f, 0.2f, Interpolators.EasingType.Linear)
                    .SetDelayBeforeStart(delay + 0.7f)
                    .SetOnFinish(() => Destroy(icon))
                    .Play();
            }
        }

        void OpenMoreGames()
        {
            // AdColony shows a video only if one is available for the more-games zone, otherwise
            // an OK dialog. ChartBoost shows only cached content. PlayHaven also hides its badge.
            // Any other service does nothing.
            switch (_serviceType)
            {
                case MoreGamesService.AdColony:
                    if (Env.videoAds.IsAdColonyVideoAvailableByZone(Env.ids.adColonyMoreGamesZoneID))
                    {
                        Env.gameAnalytics.AD__AD_CLICKED(Analytics.AD_Partners.ADCOLONY, "MoreGamesNonCVA");
                        Env.videoAds.ShowAdColonyVideoAvailableByZone(Env.ids.adColonyMoreGamesZoneID, false);
                    }
                    else
                    {
                        const string title = "LID_NO_VIDEO_AVAILABLE_TITLE";
                        const string message = "LID_NO_VIDEO_AVAILABLE_MESSAGE";
                        StandardDialog.CreateOK(Strings.GetString(title), Strings.GetString(message), null);
                    }
                    break;

                case MoreGamesService.ChartBoost:
                    if (Zenmetor.ChartBoost.ChartBoost.HasCachedMoreApps())
                    {
                        Zenmetor.ChartBoost.ChartBoost.ShowMoreApps();
                    }
                    break;
                case MoreGamesService.PlayHaven:
                    Env.playhaven.MoreGames();
                    MoreGamesBadge.SetActive(false);
                    break;
            }
        }
        
        #region Event handlers

        public void OnSettingsTapped()
        {
            ScreensManager.Instance.SwitchTo<SettingsScreen>();
        }

        public void OnGetMoreGamesTapped()
        {
            AIAP_Wrapper.Instance.LauchGetMoreGames();
            Env.playhaven.MoreGames();
        }

        public void OnTestReceiveMail()
        {
            Services.MailOffline.TestReceiveMessage();
        }

        public void OnChangeNickname()
        {
            NicknameDialog.Create(null, null);
        }

        public void OnShowHiddenMissions()
        {
            
        }
        
        public void OnCollectFausets()
        {
            // A pending one-time action runs with a fixed five-icon animation, independently of
            // the normal collect below.
            if (_oneTimeCollectAction != null)
            {
                _oneTimeCollectAction();
                _oneTimeCollectAction = null;
                PlaySupplyCollectAnimation(5);
            }
            if (Env.supplyCollector.canCollect && !_isWaitingCollect)
            {
                _isWaitingCollect = true; // will be toggled off in OnSupplyChanged()
                // The callback's count sets the icon count: 45 gives 45/20 + 1 = 3 icons; 250
                // gives 13, capped to 10 inside PlaySupplyCollectAnimation.
                Env.play.CollectSupply(count => 
                    {
                        PlaySupplyCollectAnimation(count / 20 + 1);
                        Zenmetor.SoundManager.SoundManager.Instance.GetEffect("gems_add").Play();
                    });
            }
        }

        public void OnBaseTierPressed()
        {
            ScreensManager.Instance.SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor()), false);
        }

        public void SetMoreGamesNotification()
        {
            // Only PlayHaven supplies a badge number; a null or empty number hides the badge, and
            // other services always hide it.
            if(_serviceType == MoreGamesService.PlayHaven)
            {
                string count = Env.playhaven.GetBadgeNumber();
                MoreGamesBadge.SetActive(!string.IsNullOrEmpty(count));
                MoreGamesBadgeLabel.nonLocalizedText = count;
            }
            else
            {
                MoreGamesBadge.SetActive(false);
            }
        }

        public void SetHelpShiftNotification(int notificationsCount)
        {
            // The label is updated even when zero, but the badge is hidden then.
            HelpShiftBadge.SetActive(notificationsCount > 0);
            HelpShiftBadgeLabel.nonLocalizedText = notificationsCount.ToString();
        }

        void Awake()
        {
            // Awake wires tab selection before OnActivate selects a tab, so that selection reaches
            // Select.
            _tabControl = GetComponent<TabControl>();
            _tabControl.OnSelected += Select;
        }

        #endregion
    }
}
