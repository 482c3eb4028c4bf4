/*
 * Contextual tutorial for the sniper zoom. It runs only in the mission whose id matches a
 * reference value, and only when the player has a sniper weapon and that mission is not yet
 * completed. After an info dialog closes, one ActionSequence hides the visible HUD elements and
 * leaves only the zoom button unlocked and pointed at. It then waits for a ZoomingSwitch press
 * reported through OnInput, points at the scope's telescopic slider, and waits until the slider
 * passes a reference percentage. The last action shows the hidden elements again, unlocks the HUD
 * and ends the sequence.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_Zoom : ContextualTutorialStep,
		MessageInput.ISubscriber
	{
		private const string TUTORIAL_ZOOM_MISSION = "tutorial_zoom_mission";
		private const string TUTORIAL_ZOOM_SLIDER_PERCENT = "tutorial_zoom_slider_percent";

		/// <summary>
		/// Last pressed input, written by OnInput and read by the first trigger.
		/// </summary>
		private MessageInput.Type _lastPressedButton;

		private bool _zoomSwithced = false;
		private bool _zoomUsed = false;

		public ContextualTutorialStep_Zoom()
			: base()
		{
		}

		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);
			if (CanShowMissionContextualTutorial() &&
				string.Equals(PrototypeGame.Mission.Ref.id, GetStringReferenceValue(TUTORIAL_ZOOM_MISSION)))
			{
				PlayerWeapon sniper = GameplayController.PlayerController.WeaponController.Weapons.Find(delegate (PlayerWeapon w) { return w.type == WeaponType.Sniper; });
				if (sniper != null && !Env.play.rules.IsMissionCompleted(PrototypeGame.Mission.Ref.id))
				{
					isTutorialActive = true;
					// Reset to NotSet on activation so that an earlier zoom press cannot satisfy
					// the first trigger.
					_lastPressedButton = MessageInput.Type.NotSet;
					StoryDialog dialog = StoryDialog.Create(Strings.GetString("LID_TM_TITLE_MISSION_ZOOM_TUTORIAL"), Strings.GetString("LID_TM_MISSION_ZOOM_TUTORIAL_INFO"));
					dialog.SetOnCloseAction(delegate()
						{
							StartTutorialSequence(obj);
						}
					);
				}
			}
		}

		protected override void StartTutorialSequence(object obj)
		{
			base.StartTutorialSequence(obj);
			// Read once when the sequence is built; the slider trigger compares GetScrollValue
			// against it.
			float zoom_slider_percent = GetReferenceValue(TUTORIAL_ZOOM_SLIDER_PERCENT);
			HUDTelescopicSlider slider = null;
			// Snapshot of the elements visible before the tutorial, so the same set is hidden and
			// later shown again.
			var visibleElements = _thud.Elements.GetAllVisible();
			_tutorialSequence = new ActionSequence(
				new ActionCall(delegate()
					{
						SendGUIMessage("LID_TAP_TO_ZOOM_IN", 0, delegate() { return isTutorialActive; });
						if (_thud != null)
						{
							for(int indx = 0; indx < visibleElements.Count; ++indx)
							{
								// Elements with ItemType None stay visible in this first pass; the
								// pass after zooming hides every snapshot element.
								if (visibleElements[indx].ItemType != TutorialElements.ItemType.None)
								{
									visibleElements[indx].SetVisible(false);
								}
							}
							_thud.Elements.SetAllLocked(true);
							// The zoom button is shown even if it was not part of the snapshot.
							_thud.Elements.SetVisible(TutorialElements.ItemType.ZoomButton, true);
							_thud.Elements.SetLocked(TutorialElements.ItemType.ZoomButton, false);
							_thud.Focus.FocusOn(TutorialElements.ItemType.ZoomButton);
							_thud.Arrow.PointAt(_thud.Elements.GetFirst(TutorialElements.ItemType.ZoomButton), UIWidget.Pivot.TopRight);
						}
						GameMessenger.Get<MessageInput>().Subscribe(this);
					}),
				new ActionTrigger(delegate() { return _lastPressedButton == MessageInput.Type.ZoomingSwitch; }),
				new ActionCall(delegate()
					{
						_zoomSwithced = true;
						if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
						{
							FinalizeSequence();
							_zoomSwithced = false;
						}
						if (_thud != null)
						{
							_thud.Elements.SetAllLocked(true);
							for(int indx = 0; indx < visibleElements.Count; ++indx)
							{
								visibleElements[indx].SetVisible(false);
							}
							PlayerWeapon weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
							if (weapon != null && weapon.HudScope != null)
							{
								HUDTelescopicSlider[] sliders = weapon.HudScope.GetComponentsInChildren<HUDTelescopicSlider>(true);
								// Only the first slider under the scope is used, inactive ones
								// included.
								slider = sliders != null && sliders.Length > 0 ? sliders[0] : null;
								if (slider != null)
								{
									_thud.Focus.ClearFocus();
									SendGUIMessage("LID_USE_SLIDER_TAB_TO_INCREASE_ZOOM_LEVEL", 0, delegate() { return isTutorialActive; });
									_thud.Arrow.PointAt(slider.sprite, UIWidget.Pivot.BottomRight);
								}
							}
						}
					}),
				new ActionTrigger(delegate()
					{
						// Without a slider this trigger passes at once, so the tutorial ends right
						// after the zoom switch; with a reference of 0.5 it waits until the scroll
						// value exceeds 0.5.
						return slider == null || slider.GetScrollValue() > zoom_slider_percent;
					}),
				new ActionCall(delegate()
					{
						_zoomUsed = true;
						if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
						{
							FinalizeSequence();
							_zoomUsed = false;
						}
						GameMessenger.Get<MessageInput>().Unsubscribe(this);
						isTutorialActive = false;
						if (_thud != null)
						{
							for(int indx = 0; indx < visibleElements.Count; ++indx)
							{
								// Every snapshot element is made visible again, undoing both
								// hiding passes.
								visibleElements[indx].SetVisible(true);
							}							
							_thud.Focus.ClearFocus();
							_thud.Elements.SetAllLocked(false);
							_thud.Arrow.Hide();
						}
						_tutorialSequence.Terminate();
						_tutorialSequence = null;
					}
				)
			);
			_tutorialSequence.Start();
		}

        public override void StopTutorialSequence()
        {
            // Input is unsubscribed only while the tutorial is active, because the last sequence
            // action unsubscribes and clears the flag itself.
            if (isTutorialActive)
            {
                GameMessenger.Get<MessageInput>().Unsubscribe(this);
            }
			_zoomSwithced = _zoomUsed = false;
			base.StopTutorialSequence();
        }

        public override void FinalizeSequence()
        {
			if (_zoomSwithced)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT3_ZOOM);
			}
			if (_zoomUsed)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT3_ZOOM_USED);
			}
        }

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (pressed)
			{
				_lastPressedButton = inputType;
				return;
			}
		}
	}
}
