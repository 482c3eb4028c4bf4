/*
 * Contextual tutorial for the energy (Tesla) weapon. When activated with such a weapon among the
 * player's weapons and the tutorial not yet completed, it marks the tutorial complete and shows an
 * info dialog, and closing the dialog triggers the first check. TryToFinishTeslaTutorial is the
 * hub, driven by the dialog, by weapon changes and by charged shots. Holding another weapon stops
 * the hint sequence and asks for a switch back, a shot with enough charges ends the tutorial, and
 * otherwise the hint sequence is started if it is not already running.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_Tesla : ContextualTutorialStep,
		MessageChargedShotOccured.ISubscriber,
		MessagePlayerWeaponChangeFinished.ISubscriber
	{
		private const string TUTORIAL_TESLA_TIMER = "tutorial_tesla_timer";
		private const string TUTORIAL_TESLA_CHARGE_COUNT = "tutorial_tesla_charge_count";

		private PlayerWeapon _currentWeapon;
		/// <summary>
		/// Once the first hint has been shown, later restarts of the sequence skip the initial
		/// delay.
		/// </summary>
		private bool _teslaMessageWasShown;

		private bool _teslaAvailable = false;
		private bool _teslaUsed = false;

		public ContextualTutorialStep_Tesla() : base()
		{
		}

		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);
			if (CanShowMissionContextualTutorial())
			{
				PlayerWeapon teslaWeapon = GameplayController.PlayerController.WeaponController.Weapons.Find(delegate (PlayerWeapon w) { return w.type == WeaponType.Energy; });
				if (teslaWeapon != null && !IsTutorialCompleted())
				{
					GameMessenger.Get<MessageChargedShotOccured>().Subscribe(this);
					GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);
					isTutorialActive = true;
                    _teslaAvailable = true;
                    if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
                    {
                        FinalizeSequence();
                        _teslaAvailable = false;
                    }
					_currentWeapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
					// The tutorial is recorded as complete as soon as it is shown, before the
					// player charges a shot.
					CompleteTutorial();
					StoryDialog dialog = StoryDialog.Create(Strings.GetString("LID_TM_TITLE_FIRST TESLA"), Strings.GetString("LID_TM_TESLA_RIFLE_FIRE_INFO"));
					// Closing the dialog runs the first check with zero charges, which starts the
					// hint sequence unless another weapon is held.
					dialog.SetOnCloseAction(delegate() { TryToFinishTeslaTutorial(0); });
				}
			}
		}
		protected override void StartTutorialSequence(object obj)
		{
			base.StartTutorialSequence(obj);
			_tutorialSequence = new ActionSequence(
				new ActionDelayRealtimeSec(_teslaMessageWasShown ? 0 : GetReferenceValue(TUTORIAL_TESLA_TIMER)),
				new ActionCall(delegate()
				{
					// The flag set on the next line keeps this hint up for as long as the tutorial
					// stays active.
					SendGUIMessage("LID_PRESS_AND_HOLD_FIRE_TO_CHARGE_YOUR_ATTACK", 0, delegate() { return isTutorialActive && _teslaMessageWasShown; });
					_teslaMessageWasShown = true;
				}
				),
				new ActionTrigger(delegate() { return !isTutorialActive; }),
				new ActionCall(delegate()
				{
					GameMessenger.Get<MessageChargedShotOccured>().Unsubscribe(this);
					GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Unsubscribe(this);
					// The sequence ends itself once isTutorialActive turns false, which in this
					// class happens only in the charged-shot branch.
					_tutorialSequence.Terminate();
					_tutorialSequence = null;
				}
				)
			);
			_tutorialSequence.Start();
		}

        public override void StopTutorialSequence()
        {
            if (isTutorialActive)
            {
                GameMessenger.Get<MessageChargedShotOccured>().Unsubscribe(this);
                GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Unsubscribe(this);
            }
			_teslaAvailable = _teslaUsed = false;
			base.StopTutorialSequence();
        }

        public override void FinalizeSequence()
        {
			if (_teslaAvailable)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT2_TESLA);
			}
			if (_teslaUsed)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT2_TESLA_USED);
			}
        }

		public void OnChargedShotOccured(int charges)
		{
			TryToFinishTeslaTutorial(charges);
		}

		public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon)
		{
			_currentWeapon = weapon;
			TryToFinishTeslaTutorial(0);
		}

		private void TryToFinishTeslaTutorial(int chargeCount)
		{
			if (isTutorialActive)
			{
				// пользователь сменил пушку
				if (_currentWeapon != null && _currentWeapon.type != WeaponType.Energy)
				{
					// The hint sequence is stopped while the wrong weapon is held; the switch-back
					// hint stays until the current weapon is an energy one.
					if (_tutorialSequence != null)
					{
						_tutorialSequence.Terminate();
					}
					SendGUIMessage("LID_SWITCH_YOUR_WEAPON_TO_TESLA_RIFLE", 0, delegate() { return GameplayController.PlayerController.WeaponController.CurrentWeapon.type != WeaponType.Energy; });
				}
				// пользователь зарядил
				else if (chargeCount > GetReferenceValue(TUTORIAL_TESLA_CHARGE_COUNT))
				{
					// Charges must strictly exceed the reference value: with a reference of 2, a
					// three-charge shot ends the tutorial, while a two-charge shot falls through
					// to the restart check.
					_teslaUsed = true;
					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();
						_teslaUsed = false;
					}
					isTutorialActive = false;
					if (_tutorialSequence != null)
					{
						_tutorialSequence.Terminate();
					}
				}
				else if (_tutorialSequence == null || _tutorialSequence.actionState != ActionState.Started)
				{
					StartTutorialSequence(null);
				}
			}
		}
	}
}
