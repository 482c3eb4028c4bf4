/*
 * Drives the menu's top bar: player level and experience, three currency counters, the energy
 * timer, a screen title, a back button and the bank button. Start fills the counters from the game
 * rules once game services have started, then subscribes to messages whose handlers push new
 * values into animated labels; OnDestroy unsubscribes. Each screen calls Init to set its back
 * action and title, and the entry animation plays only on the first Init of an instance. Init also
 * raises CustomAndroidUtils.inMainMenu, which OnDestroy lowers again.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using NGUIControlsLibrary;
using Zenmetor.UIAnimation;
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
    public class TopBoard : MonoBehaviour, Message.ISubscriber, MessageBaseUpgraded.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageEnergyChanged.ISubscriber, MessageEnergyRestoreTimeRemaining.ISubscriber, MessageExperienceChanged.ISubscriber
    {
        public LabelLocalization LvlLabel;
        public UISlider ExpProgressBar;
        public LabelLocalization Title;
        public LabelLocalization SoftCurrencyLabel;
        public LabelLocalization HardCurrencyLabel;
        public LabelLocalization ThirdCurrencyLabel;
        public LabelLocalization ThirdCurrencyMaxLabel;
        public GameObject ThirdCurrencyIcon;
        public UISlider ThirdCurrencyBar;

        public UITimerLabel EnergyTimer;
        public GameObject BackButton;
		public LockableButton BankButton;

        private bool _backButtonEnabled;
        private System.Action _onBackEvent;

        /// <summary>
        /// Set by the first Init so later calls don't replay the slide and fade-in.
        /// </summary>
        private bool _activated;

        public void Init(System.Action onBack, string titleLid)
        {
            // Re-enabling comes before SetBackAction; otherwise a disabled state left by an
            // earlier screen would hide the new back button.
            SetBackButtonEnabled(true);
            SetBackAction(onBack);
            SetTitle(titleLid);

            UpdateExp();

            if (!_activated)
            {
                _activated = true;
                // With uiAnimationsLod at 0 the bar simply appears without the slide or fade.
                if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
                {
                    gameObject
                        .AddMissingComponent<UIAnimationMoveHere>()
                        .Setup(0.0f, 180.0f, 0.0f, 0.5f, Interpolators.EasingType.CircularOut)
                        .ForcePlay();
                    gameObject
                        .AddMissingComponent<UIAnimationAlphaPanel>()
                        .Setup(0.0f, 1f, 0.0f, 0.3f, Interpolators.EasingType.Linear)
                        .ForcePlay();
                }
            }

            BankButton.SetLocked(TutorialProps.BankDisabled);

            CustomAndroidUtils.inMainMenu = true;
        }

        /// <summary>
        /// Disabling also drops the current back action, so re-enabling alone does not bring the
        /// button back; a new SetBackAction call is needed.
        /// </summary>
        public void SetBackButtonEnabled(bool buttonEnabled)
        {
            _backButtonEnabled = buttonEnabled;
            if(!_backButtonEnabled)
            {
                SetBackAction(null);
            }
        }

        /// <summary>
        /// The button is visible only when an action is set and the back button is enabled; the
        /// action is kept even while the button is hidden.
        /// </summary>
        public void SetBackAction(System.Action onBack)
        {
            _onBackEvent = onBack;
            var visible = _onBackEvent != null;
            if (!_backButtonEnabled)
            {
                visible = false;
            }
            BackButton.SetActive(visible);
        }

        public void SetTitle(string titleLid)
        {
            Title.nonLocalizedText = Strings.GetString(titleLid);
        }

		public static void OpenBank()
		{
            BankDialog.Create();
		}
        
        #region Unity lifecycle
        private void Start()
        {
            UpdateSC();
			UpdateHC();
			UpdateTC();
            UpdateEnergy();
            UpdateExp();
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
            GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
            GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Subscribe(this);
            GameMessenger.Get<MessageExperienceChanged>().Subscribe(this);
			GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);
        }

        private void OnDestroy()
        {
            CustomAndroidUtils.inMainMenu = false;
            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion  
        #region Events

        /// <summary>
        /// Ignored while disabled, which also covers the action cleared by
        /// SetBackButtonEnabled(false).
        /// </summary>
        public void OnBackTapped()
        {
            if(_backButtonEnabled)
            {
                _onBackEvent();
            }
        }

        public void OnCountableAmountChanged(string id, int amount)
        {
            if (id == CountableItem.id(CountableItem.Type.sc))
            {
                UpdateSC(amount);
            }
            else if (id == CountableItem.id(CountableItem.Type.hc))
            {
                UpdateHC(amount);
            }
            else if (id == CountableItem.id(CountableItem.Type.tc))
            {
                UpdateTC(amount);
            }
        }

        public void OnEnergyChanged(int amount)
        {
            UpdateEnergy(amount);
        }
 
        /// <summary>
        /// Negative times are ignored and leave the timer as it was.
        /// </summary>
        public void OnEnergyRestoreTimeRemaining(int time)
        {
            if(time >= 0)
                EnergyTimer.UpdateTimer(time);
        }

        public void OnExperienceChanged(int exp)
        {
            UpdateExp();
        }
        
        /// <summary>
        /// Refreshes the third currency display, including the vault maximum and fill bar that
        /// UpdateTC reads.
        /// </summary>
        public void OnBaseUpgraded()
        {
            UpdateTC();
        }

        /// <summary>
        /// Suppressed while the tutorial flag says to ignore the energy button.
        /// </summary>
        public void OnEnergyPressed()
        {
            if (!TutorialProps.IgnoreEnergyButton)
            {
                EnergyDialog.Create();
            }
        }

        /// <summary>
        /// Opening the bank goes through CheckConnectionAndInvoke instead of calling OpenBank
        /// directly.
        /// </summary>
        public void OnPlusPressed()
        {
            Env.play.CheckConnectionAndInvoke(OpenBank);
        }

        #endregion
        #region Private

        /// <summary>
        /// Until game services have started, shows level -1 with a half-filled bar as placeholders.
        /// </summary>
        private void UpdateExp()
        {
            var level = -1;
            var progress = 0.5f;
            if (Env.flags.Has(EnvFlags.GameServicesStarted))
            {
                level = Env.play.rules.GetPlayerLevel();
                progress = Env.play.GetLevelProgress();
            }
            ExpProgressBar.value = progress;
            LvlLabel.nonLocalizedText = Strings.GetStringFormat("LID_PLAYER_LEVEL", level);
        }

		/// <summary>
		/// The parameterless overloads read the current value from the rules and do nothing before
		/// game services start, leaving the labels unchanged.
		/// </summary>
		private void UpdateSC()
		{
            if (Env.flags.Has(EnvFlags.GameServicesStarted))
                UpdateSC(Env.play.rules.SoftCurrency);
		}

		private void UpdateHC()
		{
            if (Env.flags.Has(EnvFlags.GameServicesStarted))
                UpdateHC(Env.play.rules.HardCurrency);
		}
		
		private void UpdateTC ()
		{
            if (Env.flags.Has(EnvFlags.GameServicesStarted))
                UpdateTC(Env.play.rules.ThirdCurrency);
        }

        private void UpdateEnergy()
        {
            if (Env.flags.Has(EnvFlags.GameServicesStarted))
                UpdateEnergy(Env.play.rules.GetEnergy());
        }
        
		private void UpdateSC(int amount)
		{
            UIAnimationPresets.SetCountAndAnimate(SoftCurrencyLabel, amount, f=>f.ToString("n0"));
        }
		private void UpdateHC(int amount)
		{
            UIAnimationPresets.SetCountAndAnimate(HardCurrencyLabel, amount, f => f.ToString("n0"));
        }
		
		/// <summary>
		/// Bar fill is the amount divided by the vault maximum, cast to float to avoid integer
		/// division: 250 of 1000 gives 0.25.
		/// </summary>
		private void UpdateTC (int amount)
		{
            UIAnimationPresets.SetCountAndAnimate(ThirdCurrencyLabel, amount, 0.3f, 1.0f, f => f.ToString("n0"));
            UIAnimationPresets.SetValueAndAnimate(ThirdCurrencyBar, (float)amount / Env.supplyCollector.maxVaultForSupply, 0.3f, 1.0f);
            UIAnimationPresets.SetCountAndAnimate(ThirdCurrencyMaxLabel, Env.supplyCollector.maxVaultForSupply, 0.3f, 1.0f, f => f.ToString("n0"));
        }

        /// <summary>
        /// Only the full case writes to the timer label; below the maximum, the countdown comes
        /// from OnEnergyRestoreTimeRemaining.
        /// </summary>
        private void UpdateEnergy(int amount)
        {
            var isFull = amount >= Env.play.rules.GetMaxEnergy();
            if (isFull)
                EnergyTimer.Label.nonLocalizedText = Strings.GetString("LID_FULL");
        }
        #endregion
    }
}
