/*
 * Contextual tutorial that fires when a rocketeer starts aiming at a stationary player. It freezes
 * game time and forces a cover change to the left or right, then waits for the player to take
 * explosive damage while not crouching and shows a timed hint about taking cover. The whole flow
 * is one ActionSequence of calls and triggers, and the triggers read flags set by message
 * callbacks that the sequence subscribes to as it goes. Three analytics flags feed
 * FinalizeSequence, and StopTutorialSequence undoes the time-scale push and the subscriptions if
 * the tutorial is interrupted.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using System;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_Rocketeer : ContextualTutorialStep,
		MessageInput.ISubscriber,
		MessageRocketeerAimingStarted.ISubscriber,
		MessageRocketeerAimingFinished.ISubscriber,
		MessagePlayerArriveToNode.ISubscriber,
		MessageUnitDamaged.ISubscriber
	{
		/// <summary>
		/// Reference-value key for how long the rocket-damage hint stays on screen.
		/// </summary>
		private const string TUTORIAL_ROCKETEER_REDUCE_MESSAGE_LIFE_TIME = "tutorial_rocketeer_reduce_message_lifetime";
		
		/// <summary>
		/// Set by the aiming and damage callbacks and polled by the sequence triggers.
		/// </summary>
		private bool _rocketeerStartAiming = false;
		private bool _hitByRocketNotCrouching = false;
        /// <summary>
        /// Node the player stood on when aiming began; arriving there later re-arms the aiming
        /// flag.
        /// </summary>
        private UnitNode _rocketeerAimingNode;
		private MessageInput.Type _lastPressedButton;

		/// <summary>
		/// Analytics flags: each is set when its stage is reached and is cleared at once after
		/// reporting, unless runtime analytics is disabled, in which case it stays set for a later
		/// FinalizeSequence.
		/// </summary>
		private bool _rocketeerSpawned = false;
		private bool _rocketeerAvoided = false;
		private bool _rocketeerHit = false;
		/// <summary>
		/// Records that this step pushed a zero time scale, so StopTutorialSequence knows whether
		/// it owes a matching pop.
		/// </summary>
		private bool _timescaleFreezed = false;

		public ContextualTutorialStep_Rocketeer()
			: base()
		{
		}
		
		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);
			if (CanShowMissionContextualTutorial() && !IsTutorialCompleted())
			{
				StartTutorialSequence(obj);
			}
		}

		protected override void StartTutorialSequence(object obj)
		{
			base.StartTutorialSequence(obj);
			_rocketeerStartAiming = false;
			_hitByRocketNotCrouching = false;
			// Real-time deadline for the damage hint, shared by the closures of the later actions;
			// it stays 0 until a hit is detected.
			float timeByEnd = 0.0f;
			_tutorialSequence = new ActionSequence(
				new ActionCall(delegate()
					{
						GameMessenger.Get<MessageRocketeerAimingStarted>().Subscribe(this);
						GameMessenger.Get<MessageRocketeerAimingFinished>().Subscribe(this);
                        GameMessenger.Get<MessagePlayerArriveToNode>().Subscribe(this);
					}
				),
				new ActionTrigger(delegate() { return _rocketeerStartAiming && !GameplayController.PlayerController.PlayerInTransitionState(); }),
				new ActionCall(delegate()
				{
					// The left cover button is used when it is visible and active in the
					// hierarchy; otherwise the right one is used and the arrow pivot is mirrored.
					UIWidget.Pivot pivot = UIWidget.Pivot.BottomRight;
					TutorialElement element = _thud.Elements.GetFirst(TutorialElements.ItemType.ChangeCoverLeft);
					if (element == null || !element.Visible || !element.gameObject.activeInHierarchy)
					{
						pivot = UIWidget.Pivot.BottomLeft;
						element = _thud.Elements.GetFirst(TutorialElements.ItemType.ChangeCoverRight);
					}
					isTutorialActive = true;
					// The hint remains while the last pressed button is neither Left nor Right.
					SendGUIMessage("LID_CHANGE_COVER_TO_AVOID_ANY_DAMAGES", 0, delegate()
					{
						return _lastPressedButton != MessageInput.Type.Left && _lastPressedButton != MessageInput.Type.Right;
					});
					if (_thud != null)
					{
						// Every HUD element is locked except the chosen cover button, so that
						// button is the only control left to the player.
						_thud.Elements.SetAllLocked(true);
						_thud.Elements.SetLocked(element.ItemType, false);
						_thud.Focus.FocusOn(element.ItemType);
						_thud.Arrow.PointAt(element, pivot);
					}
					GameMessenger.Get<MessageInput>().Subscribe(this);
					GameplayController.PlayerController.PlayerCameraController.SetControl(false);
					element.SetVisible(true);
					// Game time is frozen until the cover change; this push is balanced by the pop
					// in the next action or by StopTutorialSequence.
					Env.playTime.PushTimeScale(0.0f);
					_timescaleFreezed = true;
					_rocketeerSpawned = true;
					// When runtime analytics is enabled, the spawn step is reported now and its
					// flag cleared; otherwise the flag stays set.
					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();
						_rocketeerSpawned = false;
					}
				}
				),
				new ActionTrigger(delegate() { return _lastPressedButton == MessageInput.Type.Left || _lastPressedButton == MessageInput.Type.Right; }),
				new ActionCall(delegate() 
				{
					_rocketeerAvoided = true;
					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();
						_rocketeerAvoided = false;
					}
					// The tutorial is marked complete at the cover change, before the optional
					// rocket-damage hint.
					CompleteTutorial();
					Env.playTime.PopTimeScale();
					_timescaleFreezed = false;
					GameplayController.PlayerController.PlayerCameraController.SetControl(true);
					if (_thud != null)
					{
						_thud.Elements.SetAllLocked(false);
						_thud.Focus.ClearFocus();
						_thud.Arrow.Hide();
					}
					// Cleared before subscribing to damage, so only hits taken after the cover
					// change count.
					_hitByRocketNotCrouching = false;
					GameMessenger.Get<MessageUnitDamaged>().Subscribe(this);
				}
				),
				new ActionTrigger(delegate() { return _hitByRocketNotCrouching; }),
				new ActionCall(delegate()
				{
					_rocketeerHit = true;
					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();
						_rocketeerHit = false;
					}
					float msgDuration = GetReferenceValue(TUTORIAL_ROCKETEER_REDUCE_MESSAGE_LIFE_TIME);
					// The deadline is absolute: a lifetime of 3 at 100 since startup gives 103,
					// and both the hint and the next trigger compare against it.
					timeByEnd = msgDuration + Env.realTime.SinceStartup;
					SendGUIMessage("LID_TAKE_COVER_TO_REDUCE_DAMAGE_FROM_ROCKETS", timeByEnd, delegate()
					{
						return timeByEnd >= Env.realTime.SinceStartup;
					});
				}
				),
				new ActionTrigger(delegate() { return timeByEnd < Env.realTime.SinceStartup; }),
				new ActionCall(delegate()
				{
					// Unsubscribes this step from every message it joined across the stages at
					// once.
					GameMessenger.UnsubscribeFromAll(this);
					if (_thud != null)
					{
						_thud.Focus.ClearFocus();
						_thud.Arrow.Hide();
					}
					isTutorialActive = false;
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
				GameMessenger.UnsubscribeFromAll(this);
			}
			// The time scale is restored only if this step still holds a pushed zero scale.
			if (_timescaleFreezed)
			{
				Env.playTime.PopTimeScale();
				_timescaleFreezed = false;
			}
			_rocketeerSpawned = _rocketeerAvoided = _rocketeerHit = false;
			base.StopTutorialSequence();
		}

		public override void FinalizeSequence()
		{
			if (_rocketeerSpawned)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT5_ROCKETEER);
			}
			if (_rocketeerAvoided)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT5_ROCKETEER_AVOIDED);
			}
			if (_rocketeerHit)
			{
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT5_ROCKETEER_HIT);
			}
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (pressed)
			{
				_lastPressedButton = inputType;
			}
		}

		public void OnRocketeerAimingStarted(object rocketeer, Vector3 point)
		{
			// Aiming counts only while the player stands still; the current node is remembered so
			// that arriving there later can set the flag.
			if (!GameplayController.PlayerController.IsPlayerMoving())
			{
				_rocketeerStartAiming = true;
			}
            _rocketeerAimingNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode;
		}

		public void OnRocketeerAimingFinished(object rocketeer)
		{
			_rocketeerStartAiming = false;
            _rocketeerAimingNode = null;
		}

        public void OnPlayerArriveToNode(PlayerNode node)
        {
            if (_rocketeerAimingNode != null && node == _rocketeerAimingNode)
            {
                _rocketeerStartAiming = true;
            }
        }

		public void OnUnitDamaged(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			// A hit counts only when the tutorial is active and the player takes explosive damage
			// while not crouching.
			if (isTutorialActive && unit is PlayerUnit && damage is ExplosiveDamageDescription && !GameplayController.PlayerController.Protagonist.crouchingBehaviour.isCrouching)
			{
				_hitByRocketNotCrouching = true;
			}
		}

	}
}
