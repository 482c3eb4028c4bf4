/*
 * Runs the player while aiming the law rocket launcher in zoomed first person: entry switches to
 * the launcher, hides the player model, zooms at once and shows the rocket HUD. Leaving takes two
 * steps: a handler stores the target states in _actionsForExit and asks for an immediate view
 * change, then OnViewChangeFinished hands them to the state machine. Moving to a node skips that
 * step and queues the run states at once. After a rocket lands with no ammo left, OnUpdate counts
 * down and exits on its own.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateInLawRocketScope : PlayerState, MessageInput.ISubscriber, MessageLowAmmo.ISubscriber, MessagePlayerMoveToNode.ISubscriber, MessageThrowableReachedDestination.ISubscriber, MessageViewChangeFinished.ISubscriber, MessageHUDState.ISubscriber, PlayerStateProperty.IAbleToSwitchWeapon
    {
        /// <summary>
        /// Seconds between the last rocket landing with no ammo left and the automatic switch back
        /// to third person.
        /// </summary>
        private const float TIME_BEFORE_AUTO_EXIT = 1;
        private const int FIRE_POSITION_ACTION_ID = 500;

        /// <summary>
        /// Cached on entry. Its IsStandOnShooting gates switching back to third person, the
        /// automatic exit and moving to a node, but not throw preparation.
        /// </summary>
        private PlayerCrouchingBehaviour _playerCrouching;
        /// <summary>
        /// True once the launcher is hidden, or once a move to a node has taken over hiding it;
        /// blocks firing and a second hide.
        /// </summary>
        private bool _isLawRocketHided = false;
        /// <summary>
        /// Set when a rocket lands with the launcher out of ammo; it arms the countdown in
        /// OnUpdate.
        /// </summary>
        private bool _canTryExit = false;
        private float _timer = 0;
        /// <summary>
        /// Pending state queue, held until the view change to third person finishes. While it is
        /// non-null an exit is already under way, so later exit requests are ignored.
        /// </summary>
        private Type[] _actionsForExit = null;


        //*===========================================================================*

        #region Public
        public PlayerStateInLawRocketScope()
        {
        }
        #endregion

        #region Internal PlayerState Overrides
        protected override void OnEnter(PlayerState prevState)
        {
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessageLowAmmo>().Subscribe(this);
            GameMessenger.Get<MessageThrowableReachedDestination>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageHUDState>().Subscribe(this);

            base.OnEnter(prevState);

            GetPlayerController().PlaySound(PlayerSounds.Sound.ZoomIn);
            GetPlayerController().SetPlayerModelVisibility(false);

            GetPlayerController().WeaponController.SwitchToConsumableShootingWeapon(WeaponType.LawRocketLauncher);
            GetPlayerController().WeaponController.CurrentWeapon.FinishReloading();

            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.ZoomInstant(false);
            _playerCrouching = GetPlayerController().Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour;
            GameMessenger.Get<MessageViewChangeImmediately>().Send(ViewType.FirstPersonZooming);

            GameMessenger.Get<MessageHUDState>().Send(HUDState.LawRocketShooting);
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);

            GetPlayerController().Protagonist.animationBehaviour.BaseLayerAction = FIRE_POSITION_ACTION_ID;
            GetPlayerController().Protagonist.rootMotion.SetXZModeAnimation();
            // Both flags are reset because the same state instance is reused on every entry.
            _canTryExit = false;
            _isLawRocketHided = false;
        }

        protected override void OnExit()
        {
            // Every subscription is dropped first, so no input or message reaches the state after
            // it has left.
            GameMessenger.UnsubscribeFromAll(this);

            GetPlayerController().PlaySound(PlayerSounds.Sound.ZoomOut);
            // Does nothing if the final sequence or a move to a node already hid the launcher.
            HideLawRocket();

            base.OnExit();
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);

            base.OnDestroy();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Example: with TIME_BEFORE_AUTO_EXIT of 1, the timer falls by each frame's delta and
            // goes below zero after about a second. If the player is not yet standing to shoot,
            // _canTryExit stays set and the check repeats every frame. Once they stand, fire is
            // released and the exit starts once.
            if (_canTryExit)
            {
                _timer -= Time.deltaTime;
                if (_timer < 0)
                {
                    if (_playerCrouching.IsStandOnShooting)
                    {
                        GetPlayerController().WeaponController.Fire(false);
                        SwitchToThirdPerson();
                        _canTryExit = false;
                    }
                }
            }
        }
        #endregion

        #region MessagePlayerMoveToNode.ISubscriber implementation
        public void OnPlayerMoveToNode(PlayerNode node)
        {
            // A move request while the player is not standing to shoot is dropped, not deferred.
            if (_playerCrouching.IsStandOnShooting)
            {
                MoveToNode(node);
            }
        }
        #endregion

        #region MessageHUDState.ISubscriber implementation
        public void OnHUDStateChanged(HUDState state)
        {
            // On the final sequence the player model is shown again and the launcher is put away,
            // but the state is not left.
            if (state == HUDState.FinalSequence)
            {
                GetPlayerController().SetPlayerModelVisibility(true);
                HideLawRocket();
            }
        }
        #endregion

        #region MessageInput.ISubscriber implementation
        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if (pressed)
            {
                ProcessPressed(inputType);
            }
            else
            {
                ProcessUnPressed(inputType);
            }
        }
        #endregion

        #region MessageLowAmmo.ISubscriber implementation
        public void OnLowAmmo()
        {
            GetPlayerController().WeaponController.Fire(false);
        }
        #endregion

        #region MessageThrowableReachedDestination.ISubscriber implementation
        public void OnThrowableReachedDestination(Vector3 position, ThrowableWeapon weapon)
        {
            // Only a non-null weapon counts, and only when the launcher's ammo is 0, so a landing
            // with rockets left keeps the player in the scope. Each such landing restarts the
            // countdown.
            if (weapon != null && GetPlayerController().WeaponController.GetCurrentWeaponAmmo() == 0)
            {
                _canTryExit = true;
                _timer = TIME_BEFORE_AUTO_EXIT;
            }
        }
        #endregion

        #region MessageViewChangeFinished.ISubscriber implementation
        public void OnViewChangeFinished(ViewType viewType)
        {
            // Runs for any view type. The stored queue is handed to the machine once and cleared,
            // so a view change with nothing pending does nothing.
            if (_actionsForExit != null)
            {
                StateNeedToBeChangedTo(_actionsForExit);
                _actionsForExit = null;
            }
        }
        #endregion

        #region Public input messages processing.
        public void ProcessPressed(MessageInput.Type inputType)
        {
            switch (inputType)
            {
                // Switching weapon, pressing the rocket button again or crouching all lead back to
                // third person, but only while standing to shoot.
                case MessageInput.Type.SwitchWeapon:
                case MessageInput.Type.UseLawRocket:
                case MessageInput.Type.Crouch:
                    if (_playerCrouching.IsStandOnShooting)
                    {
                        SwitchToThirdPerson();
                    }
                    break;
                case MessageInput.Type.UseThrowingKnife:
                    if (GetPlayerController().CanThrow(CountableItem.Type.knife))
                    {
                        PrepareToThrow(CountableItem.Type.knife);
                    }
                    break;
                case MessageInput.Type.UseStickyGrenade:
                    if (GetPlayerController().CanThrow(CountableItem.Type.sticky_grenade))
                    {
                        PrepareToThrow(CountableItem.Type.sticky_grenade);
                    }
                    break;
                case MessageInput.Type.Fire:
                    // A shot needs ammo and a launcher that has not been hidden; each accepted
                    // press also announces the rocket fire.
                    if (GetPlayerController().WeaponController.GetCurrentWeaponAmmo() > 0)
                    {
                        if (!_isLawRocketHided)
                        {
                            GetPlayerController().WeaponController.Fire(true);
                            GameMessenger.Get<MessagePlayerRocketFire>().Send();
                        }
                    }
                    break;
            }
        }

        public void ProcessUnPressed(MessageInput.Type inputType)
        {
            switch (inputType)
            {
                case MessageInput.Type.Fire:
                    GetPlayerController().WeaponController.Fire(false);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// The queue is stored before the view change is requested, so OnViewChangeFinished finds
        /// it when the change completes. A second call while an exit is pending does nothing.
        /// </summary>
        private void SwitchToThirdPerson()
        {
            if (_actionsForExit == null)
            {
                _actionsForExit = new Type[]{
                    typeof(PlayerStateThirdPerson)
                };
                GameMessenger.Get<MessageViewChangeImmediately>().Send(ViewType.ThirdPerson);
            }
        }

        private void PrepareToThrow(CountableItem.Type type)
        {
            // The throw type is handed to the prepare state before the exit is queued, and the
            // transition to third person runs first.
            if (_actionsForExit == null)
            {
                (GetState(typeof(PlayerStatePrepareToThrow)) as PlayerStatePrepareToThrow).SetThrowableType(type);
                _actionsForExit = new Type[]{
                    typeof(PlayerStateTransitionTo3),
                    typeof(PlayerStatePrepareToThrow)
                };
                GameMessenger.Get<MessageViewChangeImmediately>().Send(ViewType.ThirdPerson);
            }
        } 

        private void MoveToNode(PlayerNode node)
        {
            // Unlike the other exits, the run states are queued straight away rather than after a
            // view change. The run transition is told to hide the launcher when its own view
            // change ends.
            if (_actionsForExit == null)
            {
                (GetState(typeof(PlayerStateTransitionToRun)) as PlayerStateTransitionToRun).SetTargetNode(node);
                (GetState(typeof(PlayerStateTransitionToRun)) as PlayerStateTransitionToRun).SetActionOnEndTransitionView(GetPlayerController().WeaponController.HideConsumableShootingWeapon);
                StateNeedToBeChangedTo(new Type[]{
                    typeof(PlayerStateTransitionToRun), 
                    typeof(PlayerStateRun)
                });

                // Marked hidden so that OnExit and the final sequence skip their own hide and
                // leave it to the transition.
                _isLawRocketHided = true;
            }
        }

        private void HideLawRocket()
        {
            // Runs at most once per visit: hides the launcher, moves the weapon back to the
            // third-person mount and releases the trigger.
            if (!_isLawRocketHided)
            {
                _isLawRocketHided = true;
                GetPlayerController().WeaponController.HideConsumableShootingWeapon();
                (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
                GetPlayerController().WeaponController.Fire(false);
            }
        }
        #endregion
    }//end of PlayerStateInLawRocketScope
}//end of namespace Zenmetor.ContractKiller3
