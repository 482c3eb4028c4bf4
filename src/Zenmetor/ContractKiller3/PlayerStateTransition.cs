/*
 * Base and concrete states for switching between first-person and third-person view. The base
 * subscribes to MessageViewChangeFinished and holds any pending switch until that message arrives.
 * The subclasses send MessageViewChangeStarted on entry. They answer animation and weapon
 * appearance or disappearance messages by moving the weapon between views, toggling hide-in-cover
 * and playing stand-up or sit-down sounds.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public abstract class PlayerStateTransition: PlayerInterruptibleState, Message.ISubscriber, MessageViewChangeFinished.ISubscriber
    {
        protected bool _transitionComplete;

        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);

            // Subclasses call base.OnEnter before sending MessageViewChangeStarted, so this
            // subscription and the reset flag are in place before the finish message can arrive.
            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);

            _transitionComplete = false;
        }

        protected override void OnExit()
        {
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);

            base.OnExit();
        }

        protected override void OnDestroy()
        {
            // Reuses OnExit so a destroyed state also unsubscribes.
            OnExit();
            base.OnDestroy();
        }
        
        public override bool IsStateReadyToSwitch()
        {
            return _transitionComplete;
        }

        /// <summary>
        /// Any finished view change completes the transition; viewType is not checked.
        /// </summary>
        public void OnViewChangeFinished(ViewType viewType)
        {
            _transitionComplete = true;
        }
    }

    /// <summary>
    /// Transition into first person. When MessageStartWeaponAppearance arrives, _baseState chooses
    /// how the weapon appears: a zoom-out if it is PlayerStateInScope, a plain appearance
    /// otherwise.
    /// </summary>
    public class PlayerStateTransitionTo1: PlayerStateTransition, Message.ISubscriber, MessageStartWeaponAppearance.ISubscriber, MessageViewTransitionAnimationEvent.ISubscriber
    {
        private Type _baseState;

        public void SetBaseState(Type baseState)
        {
            _baseState = baseState;
        }

        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);

            GameMessenger.Get<MessageStartWeaponAppearance>().Subscribe(this);
            GameMessenger.Get<MessageViewTransitionAnimationEvent>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.FirstPerson);

			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
        }

        protected override void OnExit()
        {
            // Cleared on exit, so SetBaseState applies to one entry only.
            _baseState = null;
            GameMessenger.Get<MessageStartWeaponAppearance>().Unsubscribe(this);
            GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);

            base.OnExit();
        }

        protected override void OnDestroy()
        {
            GameMessenger.Get<MessageStartWeaponAppearance>().Unsubscribe(this);
            GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
            base.OnDestroy();
        }
        
        public void OnStartWeaponAppearance()
        {
            var latePlayerWeaponBehaviour = GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
            // The weapon is reattached to first person before it appears; when the appearance
            // ends, OnWeaponAppearanceEnded sends MessageStopWeaponAppearance.
            latePlayerWeaponBehaviour.ReattachWeaponToFirstPerson();

            if (_baseState == typeof(PlayerStateInScope))
            {
                latePlayerWeaponBehaviour.firstPersonBehaviour.ZoomOut(OnWeaponAppearanceEnded);
            }
            else
            {
                latePlayerWeaponBehaviour.firstPersonBehaviour.AppearWeapon(OnWeaponAppearanceEnded);
            }
        }

        public void OnViewTransitionAnimationEvent(ViewTransitionEvents animationEvent)
        {
            // Only the unhide-in-cover event matters here: the protagonist leaves cover and the
            // stand-up sound plays.
            if (animationEvent == ViewTransitionEvents.ThirdToFirstPlayerUnhideInCover)
            {
                GetPlayerController().HideInCover(false);
                GetPlayerController().PlaySound(PlayerSounds.Sound.StandUp);
            }
        }

        private void OnWeaponAppearanceEnded()
        {
            GameMessenger.Get<MessageStopWeaponAppearance>().Send();
        }
        
        protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
        {
            // Move-to-node chain from here: first person, then the run transition, then running.
            return new[] { typeof(PlayerStateFirstPerson), typeof(PlayerStateTransitionToRun), typeof(PlayerStateRun) };
        }

        protected override void OnPlayerMoveToNodeEvent()
        {
        }
    }

    /// <summary>
    /// Transition into third person. The first-person weapon disappears, is reattached to third
    /// person, and then MessageStopWeaponDisappearance is sent.
    /// </summary>
    public class PlayerStateTransitionTo3 : PlayerStateTransition, Message.ISubscriber, MessageStartWeaponDisappearance.ISubscriber, MessageViewTransitionAnimationEvent.ISubscriber
    {
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);
            GameMessenger.Get<MessageViewTransitionAnimationEvent>().Subscribe(this);
            GameMessenger.Get<MessageStartWeaponDisappearance>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.ThirdPerson);

			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
        }

        protected override void OnExit()
        {
            GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
            GameMessenger.Get<MessageStartWeaponDisappearance>().Unsubscribe(this);
            base.OnExit();
        }

        protected override void OnDestroy()
        {
            OnExit();
            base.OnDestroy();
        }
        
        public void OnStartWeaponDisappearance()
        {
            var latePlayerWeaponBehaviour = GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
            latePlayerWeaponBehaviour.firstPersonBehaviour.DissapearWeapon(OnFirstPersonWeaponDissappeared);
        }
        
        public void OnFirstPersonWeaponDissappeared()
        {
            var latePlayerWeaponBehaviour = GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
            latePlayerWeaponBehaviour.ReattachWeaponToThirdPerson();

            GameMessenger.Get<MessageStopWeaponDisappearance>().Send();
        }

        public void OnViewTransitionAnimationEvent(ViewTransitionEvents animationEvent)
        {
            // Either hide event puts the protagonist in cover and plays the sit-down sound.
            if (animationEvent == ViewTransitionEvents.FirstToThirdPlayerHide || animationEvent == ViewTransitionEvents.FirstToThirdPlayerHideInCover)
            {
                GetPlayerController().HideInCover(true);
                GetPlayerController().PlaySound(PlayerSounds.Sound.SitDown);
            }
        }
        
        protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
        {
            // Move-to-node chain from here: third person, then PlayerStateMoveToNode.
            return new[] { typeof(PlayerStateThirdPerson), typeof(PlayerStateMoveToNode) };
        }

        protected override void OnPlayerMoveToNodeEvent()
        {
        }
    }
}
