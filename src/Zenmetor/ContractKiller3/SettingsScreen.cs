/*
 * Runs the settings screen. It sets up the settings selectors from saved game settings, opens the
 * about, credits and secret dialogs, and launches customer care while keeping its notification
 * badge current. It also opens the forum, privacy and licence links taken from reference data.
 * Each link tap sets a flag so that the return to the app logs a navigation event.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SettingsScreen : BaseScreen
	{
		public SettingsSelectors SettingsSelectors;
		public GameObject HelpShiftBadge;
		public LabelLocalization HelpShiftBadgeLabel;

		private bool _tapButtonWithSuspend;

		public override string TopPanelTitle
		{
			get
			{
				return "LID_SETTINGS_SCREEN_TITLE";
			}
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get
			{
				return BottomBoard.Category.None;
			}
		}

		public void OnAboutTapped()
		{
			// The version name fills the format placeholder of the localized about text after the
			// Android build tag is added.
			string message = System.String.Format(CustomAndroidUtils.Instance.AddAndroidBuildTag(Strings.GetString("LID_ABOUT_MESSAGE")), AJavaTools.GameInfo.GetVersionName());
			ScrollableDialog.Create(Strings.GetString("LID_ABOUT_TITLE"), message);
		}

		public void OnCustomerCareTapped()
		{
			ACS_Wrapper.Instance.LaunchCustomerCare();
			// The count is cleared before the refresh, so the badge hides right away.
			ACS_Wrapper.Instance.NotificationCount = 0;
			SetHelpShiftNotification(0);
		}

		public void OnCreditsTapped()
		{
			string creditsAndroidString = CustomAndroidUtils.Instance.AddAndroidCredits(Strings.GetString("LID_CREDITS_MESSAGE"));
			ScrollableDialog.Create(Strings.GetString("LID_CREDITS_TITLE"), creditsAndroidString);
		}

		public void OnForumsTapped()
		{
			// Marks an expected suspend, so OnApplicationPause logs the navigation back on resume.
			_tapButtonWithSuspend = true;
			Env.gameAnalytics.NAV__NAVIGATION("Forums");
			Application.OpenURL(RefUtils.GetString(Env.play.reference, "url_forums"));
		}

		public void OnPrivacyTapped()
		{
			_tapButtonWithSuspend = true;
			Env.gameAnalytics.NAV__NAVIGATION("PrivacyTerms");
			Application.OpenURL(RefUtils.GetString(Env.play.reference, "url_privacy"));
		}

		public void OnLicensesTapped()
		{
			_tapButtonWithSuspend = true;
			Env.gameAnalytics.NAV__NAVIGATION("Licenses");
			Application.OpenURL(RefUtils.GetString(Env.play.reference, "url_licenses"));
		}

		public void OnSecretTapped()
		{
			ScrollableDialog.Create(Strings.GetString("LID_SECRET_TITLE"), Strings.GetString(Env.ids.SecretInfoText));
		}

		private void Awake()
		{
			SettingsSelectors.Init(Env.play.rules.gameState.gameSettingsData);
		}

		private void OnApplicationPause(bool pause)
		{
			// Only the first resume after a link tap is logged, since the flag is cleared here.
			if (!pause && _tapButtonWithSuspend)
			{
				_tapButtonWithSuspend = false;
				Env.gameAnalytics.NAV__NAVIGATION(Analytics.Calculator.GetOriginNavigation());
			}
		}

		public void SetHelpShiftNotification(int count)
		{
			// The badge reads ACS_Wrapper's stored count rather than the count argument, and shows
			// only when that count is above 0.
			HelpShiftBadge.SetActive((ACS_Wrapper.Instance.NotificationCount > 0));
			HelpShiftBadgeLabel.nonLocalizedText = System.String.Format("{0}", ACS_Wrapper.Instance.NotificationCount);
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			SetHelpShiftNotification(Env.helpShift.NotificationsCount);
			// Subscribed on each activation and removed in OnDeactivate, so one handler is
			// attached while the screen is active.
			Env.helpShift.onNotificationsChangeCount += SetHelpShiftNotification;
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();
			Env.helpShift.onNotificationsChangeCount -= SetHelpShiftNotification;
		}
	}
}
