/*
 * Plays the intel-objective cutscene: the player and one enemy are moved onto the room's intel
 * objective node, both play the same named legacy clip, and a dummy camera films them.
 * StartSequence loads the settings asset, prepares the optional flash card, hides every non-player
 * unit in the room and queues a CutsceneSequence: fade out, stage the actors and start the sound,
 * fade in, then wait for the player clip to end. While the clip plays, OnUpdate samples the
 * settings curves by normalized time to drive Time.timeScale, a colour overlay and the moment the
 * flash card appears. The completion callback pops the pushed time scale, fades back and calls
 * FinishSequence, whose onComplete handler then stops and disposes the sound.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class IntelCutsceneSequence : FinalSequence {
		private const string SETTINGS_PATH = "Assets/AssetBundles/CutsceneSettings/IntelCutsceneSettings.asset";
		private IntelCutsceneSettings _settings;

		private AnimationState _animState;
		private Animation _playerAnimation;
		private Zenmetor.SoundManager.ISoundEffectInstance _sound;

		/// <summary>
		/// Becomes true only when the fade-in after staging ends; the colour overlay is driven only
		/// from then on.
		/// </summary>
		private bool _wasFullyStarted;
		/// <summary>
		/// Set by the completion callback so OnUpdate stops writing the overlay before it is
		/// cleared.
		/// </summary>
		private bool _wasFinished;
		/// <summary>
		/// Last curve value sent to the overlay, so PlayFadeWithColor is called only when the curve
		/// output changes.
		/// </summary>
		private float _lastFadeValue;
		private GameObject _flashDisk;
		private bool _cutsceneWasFinished;

		/// <summary>
		/// Adds the component to the player's object; nothing runs until StartSequence is called.
		/// </summary>
		public static IntelCutsceneSequence Create () {
			PlayerController go = GameplayController.PlayerController;
			IntelCutsceneSequence component = go.gameObject.AddComponent <IntelCutsceneSequence> ();
			return component;
		}

		public override void StartSequence () {
			base.StartSequence ();
			GameMessenger.Get <MessageFinalSequence> ().Send(MessageFinalSequence.Type.Started);
			// The asset is reloaded on every start, and the "as" cast yields null if the asset is
			// another type.
			_settings = Utils.Load (SETTINGS_PATH) as IntelCutsceneSettings;
			PlayerUnit player = GameplayController.PlayerController.Protagonist;
			bool endFade = false;
			_wasFullyStarted = false;
			_wasFinished = false;
			_lastFadeValue = 0;
			_cutsceneWasFinished = false;
			Animator playerAnimator = player.animationBehaviour.animator;
			// Legacy Animation on the Animator's object; staging turns the Animator off and plays
			// the clip through this component.
			_playerAnimation = playerAnimator.GetComponent<Animation> ();
			GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring ();

			// The flash card is only created when a dummy name is set. It is parented to that
			// child of the player and hidden until OnUpdate reveals it.
			if (string.IsNullOrEmpty(_settings.flashDummyName) == false) {
				_flashDisk = Utils.Instantiate (_settings.flashCard);
				Utils.PlaceUnder (_flashDisk, Utils.FindChildTransform(player.transform, _settings.flashDummyName));
				_flashDisk.SetActive (false);
			}

			// Clears the stacked time scales and pushes 1, so the PopTimeScale in the completion
			// callback has a matching entry.
			Env.playTime.ResetTimeScale ();
			Env.playTime.PushTimeScale (1f);

			List<PlayerNode> nodes = new List <PlayerNode> ((GameplayController.CurrentRoom.GetComponentsInChildren<PlayerNode>(true)));

			// Takes the first Objective node of the Intel type, including inactive children.
			PlayerNode objectiveNode = nodes.Find(n => n.Type == PlayerNode.NodeType.Objective && n.NodeObjectiveType == PlayerNode.ObjectiveType.Intel);

			// FindObjectsOfTypeAll also returns inactive objects, so units already disabled can
			// still be picked. Units without a config and juggernaut guards are dropped.
			List <BaseAIUnit> allUnits = new List <BaseAIUnit> (Resources.FindObjectsOfTypeAll <BaseAIUnit> ()
				.Where (u => u.GetConfigRef () != null
				             && IsJuggernaut (u) == false));
			// Prefers a unit whose config type matches "boss" in any case, for example "Boss".
			// Otherwise the first candidate is used, and First throws if none remain.
			BaseAIUnit targetUnit = allUnits.Find (u => u.GetConfigRef ().type.ToLower ().Equals ("boss"));
			if (targetUnit == null) {
				targetUnit = allUnits.First ();
			}
			Animator targAnimator = targetUnit.GetComponent <Animator> ();
			// [0] takes the first legacy Animation anywhere below the target, including inactive
			// ones.
			Animation targAnim = targetUnit.GetComponentsInChildren <Animation> (true)[0];

			// Every unit except the player is hidden. The target is re-enabled during staging,
			// behind the fade.
			foreach (Unit unit in player.roomBehaviour.CurrentRoom.UnitController.Units) {
				if ((unit is PlayerUnit) == false) {
					unit.gameObject.SetActive (false);
				}
			}

			// endFade is a local captured by the lambdas: each fade callback sets it true, and the
			// following ActionTrigger waits on it before the next step runs.
			_cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
			_cutscene.StartSequence (new GameAction[] { new ActionCall(() => {
				endFade = false;
				_cutscene.fadeToBlack.Fade (() => {
					endFade = true;
					GameMessenger.Get <MessageHUDState>().Send (HUDState.FinalSequence);

				}, true, 0.5f);
			}),
				new ActionTrigger(() => endFade),
				new ActionCall(() => {

					PlayerTransparencyController transparency = player.GetComponent <PlayerTransparencyController> ();
					transparency.enabled = false;
					transparency.ClearEffect ();

					// Colliders are turned on and the rigidbody is made kinematic, so physics does
					// not push the staged player off the node.
					foreach (Collider col in player.gameObject.GetComponentsInChildren <Collider> ()) {
						col.enabled = true;
					}
					player.rigidbody.isKinematic = true;
					// Both actors are parented to the node with zero local offset and rotation, so
					// the shared clip places them relative to the same origin.
					Utils.PlaceUnder(player.gameObject, objectiveNode.transform);
					player.transform.localPosition = Vector3.zero;
					player.transform.localRotation = Quaternion.identity;
					playerAnimator.enabled = false;
					_playerAnimation.enabled = true;
					_playerAnimation.Play(_settings.animationName);
					_animState = _playerAnimation[_settings.animationName];

					targetUnit.rigidbody.isKinematic = true;
					Utils.PlaceUnder(targetUnit.gameObject, objectiveNode.transform);
					targetUnit.transform.localPosition = Vector3.zero;
					targetUnit.transform.localRotation = Quaternion.identity;

					targetUnit.gameObject.SetActive (true);
					targAnimator.enabled = false;
					targAnim.enabled = true;
					targAnim.Play(_settings.animationName);
					player.throwingBehaviour.DestroyThrowableObject ();
					((player.weaponBehaviour.weapon) as PlayerWeapon).Hide();

					if (string.IsNullOrEmpty(_settings.soundId) == false) {
						_sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(_settings.soundId);
						_sound.Play();
					}

					// The camera follows the "shotCamera" and "FOV_dummy" children of the player's
					// animated rig.
					_cutscene.cameraController.SetCameraDummy(Utils.FindChildTransform(_playerAnimation.transform, "shotCamera"), Utils.FindChildTransform(_playerAnimation.transform, "FOV_dummy"));
					_cutscene.cameraController.SetDummyCamera();
					endFade = false;
					_cutscene.fadeToBlack.Fade(() => {
						endFade = true;
						_wasFullyStarted = true;
					}, false, 0.5f);
				}),
				new ActionTrigger(() => _playerAnimation.isPlaying == false || _cutsceneWasFinished) }, (skipped) => {
					_wasFinished = true;
					_cutscene.fadeToBlack.StopFadeWithColor ();
					// Pops the scale that was pushed at the start of StartSequence.
					Env.playTime.PopTimeScale ();
					_cutscene.fadeToBlack.Fade (null, false, _settings.finishUnfadeLength);
					FinishSequence (skipped);
				});

			// Added after the cutscene is queued and run by FinishSequence through onComplete, so
			// the sound instance is released whether or not the cutscene was skipped.
			onComplete += (skipped) => {
				if (_sound != null) {
					_sound.Stop ();
					((System.IDisposable)_sound).Dispose ();
					_sound = null;
				}
			};

		}

		protected override void OnUpdate () {
			base.OnUpdate ();
			// _animState is null until staging, so nothing here runs during the first fade.
			if (_animState != null && _playerAnimation.IsPlaying(_animState.name)) {
				// Shows the card once normalizedTime passes timeToSpawnFlashCard; for example, 0.4
				// means 40% through the clip. The activeInHierarchy check keeps this to a single
				// activation.
				if (_flashDisk != null && _flashDisk.activeInHierarchy == false && _animState.normalizedTime > _settings.timeToSpawnFlashCard) {
					_flashDisk.SetActive(true);
				}
				if (_cutsceneWasFinished == false) {
					// Overrides the time scale every frame with the curve value; FinishSequence
					// resets it afterwards.
					UnityEngine.Time.timeScale = _settings.timeScaleCurve.Evaluate(_animState.normalizedTime);
				}
				if (_wasFinished == false && _wasFullyStarted == true) {
					float fade = _settings.fadeCurve.Evaluate(_animState.normalizedTime);
					// The sign of the curve value picks the colour and its magnitude sets the
					// alpha: -0.3 gives the inverted colour at alpha 0.3, and 0.6 gives the normal
					// colour at alpha 0.6.
					Color targetColor = fade >= 0 ? _settings.fadeEffectColor : _settings.fadeEffectColorInverted;
					if (_lastFadeValue != fade) {
						targetColor.a = Mathf.Abs(fade);
						_cutscene.fadeToBlack.PlayFadeWithColor(targetColor);
						_lastFadeValue = fade;
					}
				}
			}
		}

		/// <summary>
		/// Only GuardRef configs are checked. Each behaviour id is looked up in the config's
		/// reference, ids that do not resolve are skipped, and the first juggernaut behaviour
		/// returns true.
		/// </summary>
		private bool IsJuggernaut (BaseAIUnit unit) {
			if (unit.GetConfigRef () is Model.GuardRef) {
				foreach (string behaviourRefs in (unit.GetConfigRef () as Model.GuardRef).behaviour_list) {
					Model.AIBehaviourRef behaviour = unit.GetConfigRef ().reference.Find <Model.AIBehaviourRef> (behaviourRefs);
					if (behaviour != null) {
						if (behaviour.behaviour_type == Model.AIBehaviourRef.BehaviourType.juggernaut) {
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
