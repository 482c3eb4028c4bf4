/*
 * Runs the player while aiming through a weapon's scope, turning presses into state queues for the
 * machine. Firing, reloading, throwing, switching weapon, zooming out, crouching or moving each
 * leave the state; firing and reloading use a queue that leads back here. Holding fire repeats
 * shots for automatic weapons. Entering with an empty magazine starts a countdown to an automatic
 * reload.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateInScope : PlayerState, MessageInput.ISubscriber, MessagePlayerMoveToNode.ISubscriber, PlayerStateProperty.IAbleToSwitchWeapon
    {
        /// <summary>
        /// Set on entry when the current weapon has no ammo left; OnUpdate then counts _timer down
        /// and tries one reload.
        /// </summary>
        private bool _waitExitForReload = false;
        private float _timer = 0;


        //*===========================================================================*

        #region Public
        public PlayerStateInScope()
        {
        }
        #endregion

        #region Internal PlayerState Overrides
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);

            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);

            // Example: entering with an empty magazine and a timeBeforeReloadOnScope of 0.5
            // reloads after about half a second, if CanReload allows. With ammo left the timer is
            // set but never read.
            _waitExitForReload = !GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft();
            _timer = GetPlayerController().WeaponController.CurrentWeapon.timeBeforeReloadOnScope;
        }

        protected override void OnExit()
        {
            GameMessenger.UnsubscribeFromAll(this);

            GetPlayerController().PlaySound(PlayerSounds.Sound.ZoomOut);
            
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

            // Only automatic weapons fire while the button is held; for other weapons Fire runs
            // once per press through ProcessPressed.
            if (InputMessageActive(MessageInput.Type.Fire) && GetPlayerController().WeaponController.CurrentWeapon.fireType == FireType.Auto)
            {
                Fire();
            }
            
            if (_waitExitForReload)
            {
                _timer -= Time.deltaTime;
                if (_timer < 0)
                {
                    if (GetPlayerController().CanReload())
                    {
                        Reload();
                    }
                    // Cleared whether or not the reload happened, so at most one automatic attempt
                    // is made per entry.
                    _waitExitForReload = false;
                }
            }
        }
        #endregion

        #region MessagePlayerMoveToNode.ISubscriber implementation
        public void OnPlayerMoveToNode(PlayerNode node)
        {
            // Moves are never gated here; any move request leaves the scope at once.
            MoveToNode(node);
        }
        #endregion

        #region MessageInput.ISubscriber implementation
        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            // Releases are ignored; held fire is read from InputMessageActive in OnUpdate instead.
            if (pressed)
            {
                ProcessPressed(inputType);
            }
        }
        #endregion

        #region Public input messages processing.
        public void ProcessPressed(MessageInput.Type inputType)
        {
            switch (inputType)
            {
                case MessageInput.Type.Crouch:
                    SwitchToThirdPerson();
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
                case MessageInput.Type.UseLawRocket:
                    if (GetPlayerController().CanThrow(CountableItem.Type.law_rocket))
                    {
                        // The rocket scope is entered directly, with no transition state.
                        SwitchToLawRocketScope();
                    }
                    break;
                case MessageInput.Type.Fire:
                    Fire();
                    break;
                case MessageInput.Type.Reload:
                    if (GetPlayerController().CanReload())
                    {
                        Reload();
                    }
                    break;
                case MessageInput.Type.ZoomingSwitch:
                    SwitchToFirstPerson();
                    break;
                case MessageInput.Type.SwitchWeapon:
                    (GetState(typeof(PlayerStateTransitionTo1)) as PlayerStateTransitionTo1).SetBaseState(typeof(PlayerStateInScope));
                    // The transition keeps this state as its base, but after the weapon change the
                    // queue ends in first person rather than back in the scope.
                    StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateTransitionTo1), typeof(PlayerStateChangeWeapon1), typeof(PlayerStateFirstPerson)});
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Zooming out goes through the first-person transition, which is told it starts from the
        /// scope.
        /// </summary>
        private void SwitchToFirstPerson()
        {
            (GetState(typeof(PlayerStateTransitionTo1)) as PlayerStateTransitionTo1).SetBaseState(typeof(PlayerStateInScope));
            StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateTransitionTo1), typeof(PlayerStateFirstPerson)});
        }

        private void SwitchToThirdPerson()
        {
            StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateTransitionTo3), typeof(PlayerStateThirdPerson)});
        }

        private void PrepareToThrow(CountableItem.Type type)
        {
            (GetState(typeof(PlayerStatePrepareToThrow)) as PlayerStatePrepareToThrow).SetThrowableType(type);
            StateNeedToBeChangedTo(new Type[]{
                typeof(PlayerStateTransitionTo3),
                typeof(PlayerStatePrepareToThrow)
            });
        } 

        private void SwitchToLawRocketScope()
        {
            StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateInLawRocketScope)});
        }

        private void Fire()
        {
            // No shot is taken while the shooting behaviour is not ready or the magazine is empty,
            // so held automatic fire stops quietly at zero ammo.
            if (!GetPlayerController().Protagonist.shootingBehaviour.isReadyToShot || !GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft())
            {
                return;
            }

            (GetState(typeof(PlayerStateFire)) as PlayerStateFire).SetBaseState(typeof(PlayerStateInScope));
            // The fire state has just been told to return here after the shot.
            StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateFire)});
        }

        /// <summary>
        /// Reloading happens in third person: the queue drops out of the scope, reloads and settles
        /// in third person. Third person's next-fire queue is preset to come back into the scope
        /// through TransitionToS.
        /// </summary>
        private void Reload()
        {
            (GetState(typeof(PlayerStateThirdPerson)) as PlayerStateThirdPerson).SetNextFireQueue(new Type[]{
                typeof(PlayerStateTransitionToS),
                typeof(PlayerStateInScope)
            });

            StateNeedToBeChangedTo(new Type[]{
                typeof(PlayerStateTransitionTo3),
                typeof(PlayerStateReload3),
                typeof(PlayerStateThirdPerson)
            });
        }

        /// <summary>
        /// The run transition receives the node before the run states are queued.
        /// </summary>
        private void MoveToNode(PlayerNode node)
        {
            (GetState(typeof(PlayerStateTransitionToRun)) as PlayerStateTransitionToRun).SetTargetNode(node);
            StateNeedToBeChangedTo(new Type[]{
                typeof(PlayerStateTransitionToRun), 
                typeof(PlayerStateRun)
            });
        }
        #endregion
    }//end of PlayerStateInScope
}//end of namespace Zenmetor.ContractKiller3
