/*
 * Drives one-off in-mission tutorial prompts. A step receives a game object and a TutorialHUD
 * through TryToActivate and checks its conditions. If they hold, it builds an ActionSequence that
 * grants a tutorial item, shows a localized message and an arrow, and waits for the item count to
 * drop. The base class holds the HUD reference, the isTutorialActive flag and the HUD-state
 * subscription that StartTutorialSequence opens and StopTutorialSequence closes. The grenade step
 * runs on the configured grenade mission after an info dialog closes; the medkit step runs once
 * per PlayerPrefs key when health falls below a reference fraction.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
	public class ContextualTutorialStep : Message.ISubscriber, MessageHUDState.ISubscriber {

		/// <summary>
		/// Subclasses set this while their prompt is in progress. TryToActivate and
		/// StopTutorialSequence clear it, and message predicates read it to decide whether GUI text
		/// is still relevant.
		/// </summary>
		public bool isTutorialActive { get; protected set; }

		/// <summary>
		/// Holds the HUD passed to TryToActivate. StopTutorialSequence sets it back to null, so
		/// sequence steps check it before use.
		/// </summary>
		protected TutorialHUD _thud;
		/// <summary>
		/// Built by subclass StartTutorialSequence. The last step of each sequence terminates it
		/// and nulls it, so StopTutorialSequence only terminates a sequence that is still running.
		/// </summary>
		protected ActionSequence _tutorialSequence;

		public ContextualTutorialStep () { }

		/// <summary>
		/// Base part of activation: stores the HUD and resets the active flag. Subclasses call it
		/// first and then test their own conditions.
		/// </summary>
		public virtual void TryToActivate (object obj, TutorialHUD thud) {
			_thud = thud;
			isTutorialActive = false;
		}

		/// <summary>
		/// Subscribes to HUD state changes so OnHUDStateChanged can clear tutorial visuals;
		/// StopTutorialSequence unsubscribes.
		/// </summary>
		protected virtual void StartTutorialSequence (object obj) {
			GameMessenger.Get<MessageHUDState>().Subscribe(this);
		}

		public virtual void StopTutorialSequence () {
			if (_tutorialSequence != null) {
				_tutorialSequence.Terminate ();
			}
			this.isTutorialActive = false;
			GameMessenger.Get<MessageHUDState> ().Unsubscribe (this);
			if (_thud != null) {
				_thud = null;
			}
		}
		
		/// <summary>
		/// Empty here. Subclasses report analytics for whichever shown or used flags are still set.
		/// </summary>
		public virtual void FinalizeSequence() {
		}
		
		/// <summary>
		/// True only when TutorialProps.MissionCantContainContextualTutorial is true and no other
		/// contextual tutorial is active.
		/// </summary>
		protected bool CanShowMissionContextualTutorial () {
			return TutorialProps.MissionCantContainContextualTutorial &&
					Env.contextualTutorial.GetActiveTutorial () == null;
		}
		
		/// <summary>
		/// The PlayerPrefs key is this.ToString(), which is the type's full name unless overridden,
		/// so each step type keeps its own flag. A missing key reads as 0, meaning not completed.
		/// </summary>
		protected bool IsTutorialCompleted () {
			return PlayerPrefs.GetInt (this.ToString (), 0) != 0;
		}
		
		protected void CompleteTutorial () {
			PlayerPrefs.SetInt (this.ToString (), 1);
		}
		
		/// <summary>
		/// Sends the localized text for lid straight to the stored HUD's message panel, or
		/// broadcasts MessageShowHUDMessage when there is no HUD. The isActual predicate lets the
		/// receiver test whether the message still applies.
		/// </summary>
		protected void SendGUIMessage (string lid, float lifeTime, Func<bool> isActual) {
			GUIMessage.Message message = new GUIMessage.Message ();
			message.message = Strings.GetString (lid);
			message.lifeTime = lifeTime; 
			message.priority = 0; 
			message.isActual = isActual;
			
			if (_thud != null) {
				_thud.Message.OnShowHUDMessage (message);
			}
			else {
				GameMessenger.Get<MessageShowHUDMessage>().Send(message);
			}
		}
		
		/// <summary>
		/// Changes the inventory first and then broadcasts the new total so HUD counters refresh. A
		/// negative amount takes items back.
		/// </summary>
		protected void AddCountableItemForTutorial (CountableItem.Type item_type, int amount) {
			Env.play.rules.gameState.Inventory.AddCountableItem (item_type, amount);
			GameMessenger.Get<MessageCountableAmountChanged> ().Send (CountableItem.id (item_type), Env.play.rules.GetAmount (item_type));
		}

		protected float GetReferenceValue(string id) {
			return RefUtils.GetFloat(Env.play.reference, id);
		}

		protected string GetStringReferenceValue(string id) {
			return RefUtils.GetString(Env.play.reference, id);
		}

		/// <summary>
		/// In the pre-final and final sequence states, the focus highlight and the arrow are
		/// removed so they do not stay over the ending.
		/// </summary>
		public void OnHUDStateChanged (HUDState state) {
			if (_thud != null) {
				if (state == HUDState.PreFinalSecuenceDefault || state == HUDState.PreFinalSecuenceScope || state == HUDState.FinalSequence) {
					_thud.Focus.ClearFocus ();
					_thud.Arrow.Hide ();
				}
			}
		}
	}
	
	/// <summary>
	/// Grenade prompt: offered only on the not-yet-completed mission whose id equals the reference
	/// string tutorial_grenade_mission.
	/// </summary>
	public class ContextualTutorialStep_Grenade : ContextualTutorialStep, Message.ISubscriber, MessageInput.ISubscriber {

		private const string TUTORIAL_GRENADE_MISSION = "tutorial_grenade_mission";

		private bool _stickyShown;
		private bool _stickyUsed;
	
		public ContextualTutorialStep_Grenade () {}

		public override void TryToActivate (object obj, TutorialHUD thud) {
			base.TryToActivate (obj, thud);
			if (CanShowMissionContextualTutorial () &&
				String.Equals (PrototypeGame.Mission.Ref.id, GetStringReferenceValue(TUTORIAL_GRENADE_MISSION)) &&
				!Env.play.rules.IsMissionCompleted (PrototypeGame.Mission.Ref.id)) {
				//this triple flag is needed for making it clear if we are currently actually in the tutorial
				this.isTutorialActive = true;
				// When disableRuntimeAnalytics is false, the shown step is reported at once and
				// the flag is cleared. Otherwise the flag stays set for a later FinalizeSequence
				// call.
				this._stickyShown = true;
				if(!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
				{
					FinalizeSequence();
					this._stickyShown = false;
				}

				StoryDialog contextual_tutorial_dlg = StoryDialog.Create(Strings.GetString("LID_TM_TITLE_MISSION_GRENADE_TUTORIAL"),
																			Strings.GetString("LID_TM_MISSION_GRENADE_TUTORIAL_INFO"));
				// The sequence starts only after the info dialog is closed.
				contextual_tutorial_dlg.SetOnCloseAction(() => {
					this.StartTutorialSequence (obj);
				});
			}
		}

		protected override void StartTutorialSequence (object obj) {
			base.StartTutorialSequence (obj);
			
			float grenadeCount = Env.play.rules.GetAmount (CountableItem.Type.sticky_grenade);
			_tutorialSequence
				= new ActionSequence (
				                      new ActionCall (() =>
				{
					this.SendGUIMessage ("LID_USE_A_GRENADE_TO_TAKE_OUT_THE_GROUP_OF_ENEMIES", 0, () => isTutorialActive);
					GameMessenger.Get<MessageHUDState>().Subscribe(this);
					this.AddCountableItemForTutorial (CountableItem.Type.sticky_grenade, 1);
					if (_thud != null) {
						_thud.Focus.FocusOn (TutorialElements.ItemType.StickyButon);
						_thud.Arrow.PointAt (_thud.Elements.GetFirstVisible (TutorialElements.ItemType.StickyButon), UIWidget.Pivot.TopRight);
					}
					GameMessenger.Get<MessageInput> ().Subscribe (this);
					// Captured after the grant. With 0 grenades beforehand this becomes 1, and the
					// trigger fires when a throw brings the amount back to 0.
					grenadeCount = Env.play.rules.GetAmount (CountableItem.Type.sticky_grenade);
				}),
				new ActionTrigger (() => grenadeCount > Env.play.rules.GetAmount (CountableItem.Type.sticky_grenade)),
				new ActionCall(() =>
				{
					// Completion: reports or keeps the used flag, hides the HUD guidance, stops
					// listening to input and ends the sequence. Nulling the sequence means the
					// base StopTutorialSequence skips Terminate.
					this._stickyUsed = true;
					if(!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();
						this._stickyUsed = false;
					}
					if (_thud != null) {
						_thud.Focus.ClearFocus ();
						_thud.Arrow.Hide ();
					}
					GameMessenger.Get<MessageInput> ().Unsubscribe (this);
					this.isTutorialActive = false;
					_tutorialSequence.Terminate ();
					_tutorialSequence = null;
				})
				); 
			_tutorialSequence.Start ();
		}
				
		public override void StopTutorialSequence () {
			
			// While the step is active, this subtracts the one grenade added by the sequence and
			// stops input listening before the base clears the shared state.
			if (this.isTutorialActive) {
				this.AddCountableItemForTutorial (CountableItem.Type.sticky_grenade, -1);
				GameMessenger.Get<MessageInput> ().Unsubscribe (this);
			}
			this._stickyShown = this._stickyUsed = false;
			base.StopTutorialSequence ();
		}
	
		public override void FinalizeSequence() {
			if(this._stickyShown) {
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT4_STICKY);
			}
			if(this._stickyUsed) {
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT4_STICKY_USED);
			}
		}

		public void OnInput (MessageInput.Type inputType, bool pressed) {
			if (pressed) {
				TryToUpdateGrenadeTutorial (inputType);
			}
		}

		/// <summary>
		/// Acts only while active and with a HUD. A sticky-grenade press that leaves something
		/// other than a GrenadeWeapon equipped hides the arrow; otherwise the arrow points back at
		/// the sticky button.
		/// </summary>
		private void TryToUpdateGrenadeTutorial (MessageInput.Type inputType) {
			if (this.isTutorialActive && inputType == MessageInput.Type.UseStickyGrenade && _thud != null) {
				if (!(GameplayController.PlayerController.ConsumableWeaponController.GetCurrentWeapon () is GrenadeWeapon)) {
					_thud.Arrow.Hide ();
				}
				else {
					_thud.Arrow.PointAt (_thud.Elements.GetFirstVisible (TutorialElements.ItemType.StickyButon), UIWidget.Pivot.TopRight);
				}
			}
		}
	}
	
	/// <summary>
	/// Medkit prompt: activated when the IsTutorialCompleted key is unset and the passed object is
	/// a Destructible.
	/// </summary>
	public class ContextualTutorialStep_Medkit : ContextualTutorialStep {
		
		private const string TUTORIAL_MEDKIT_LOW_HEALTH = "tutorial_medkit_low_health";

		private bool _medkitShown;
		private bool _medkitUsed;

		public ContextualTutorialStep_Medkit () {}

		public override void TryToActivate (object obj, TutorialHUD thud) {
			base.TryToActivate (obj, thud);
			if (IsTutorialCompleted () == false) {
				this.StartTutorialSequence (obj);
			}
		}
		
		protected override void StartTutorialSequence (object obj) {
			// Any other kind of object ends activation here, before any subscription is made.
			var destructible = obj as Zenmetor.Destructible.Destructible;
			if (destructible == null) {
				return;
			}
			base.StartTutorialSequence (obj);
			// Stays false until the low-health trigger fires, so a stop before that point removes
			// no medkit.
			isTutorialActive = false;
						
			// The button is looked up once; the trigger rechecks its visibility and lock state on
			// every evaluation.
			var medkitButton = _thud.Elements.GetFirst (TutorialElements.ItemType.MedkitButton);
			var percentage = this.GetReferenceValue(TUTORIAL_MEDKIT_LOW_HEALTH);
			float medkitCount = Env.play.rules.GetAmount (CountableItem.Type.medkit);
			_tutorialSequence
				= new ActionSequence (
				                      new ActionTrigger (() => 
				{
					// True only in a mission that allows contextual tutorials, with hp/maxHP below
					// the tutorial_medkit_low_health reference value and the medkit button visible
					// and unlocked.
					return
							this.CanShowMissionContextualTutorial () && 
							destructible.hp / destructible.maxHP < percentage && 
							medkitButton != null && medkitButton.Visible && !medkitButton.Locked; 
				}),
				new ActionCall (() =>
				{
					isTutorialActive = true;
					// Completion is stored as soon as the prompt appears, so the step is not
					// offered again even if the medkit is never used.
					CompleteTutorial ();
					this.AddCountableItemForTutorial (CountableItem.Type.medkit, 1);
					this.SendGUIMessage ("LID_USE_MEDKIT_TO_HEAL_YOUR_SELF", 0, () => this.isTutorialActive);
					if (_thud != null) {
						_thud.Arrow.PointAt (medkitButton, UIWidget.Pivot.BottomRight);
					}
					// Captured after the grant. With 1 medkit beforehand this becomes 2, and the
					// trigger fires when using one brings the amount to 1.
					medkitCount = Env.play.rules.GetAmount (CountableItem.Type.medkit);
					this._medkitShown = true;
					if(!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();
						this._medkitShown = false;
					}
				}),
				new ActionTrigger (() => medkitCount > Env.play.rules.GetAmount (CountableItem.Type.medkit)),
				new ActionCall (() =>
				{
					this._medkitUsed = true;
					if(!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();
						this._medkitUsed = false;
					}
					isTutorialActive = false;
					if (_thud != null) {
						_thud.Arrow.Hide ();
					}
					// Ends and nulls the sequence so the base StopTutorialSequence has nothing to
					// terminate.
					_tutorialSequence.Terminate ();
					_tutorialSequence = null;
				})
				);
			_tutorialSequence.Start ();
		}

		/// <summary>
		/// Takes back the granted medkit only between the prompt and its use, then clears both
		/// analytics flags.
		/// </summary>
		public override void StopTutorialSequence () {
			
			if (isTutorialActive) {
				this.AddCountableItemForTutorial (CountableItem.Type.medkit, -1);
			}
			this._medkitShown = this._medkitUsed = false;
			base.StopTutorialSequence ();
		}

		public override void FinalizeSequence() {
			if(this._medkitShown) {
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT1_MEDKIT);
			}
			if(this._medkitUsed) {
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT1_MEDKIT_USED);
			}
		}
	}
}
