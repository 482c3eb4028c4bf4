/*
 * Player state for moving into the scoped first-person view. OnEnter leaves cover, plays the
 * zoom-in sound, announces FirstPersonZooming, blocks bomb activation and subscribes to
 * StartWeaponDisappearance. That message runs the first-person weapon's ZoomIn, whose completion
 * callback sends StopWeaponDisappearance, the message FirstToScopedViewTransition waits for before
 * it can finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateTransitionToS : 
        PlayerStateTransition,
        MessageStartWeaponDisappearance.ISubscriber
    {
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);

            GameMessenger.Get<MessageStartWeaponDisappearance>().Subscribe(this);

            GetPlayerController().HideInCover(false);
            GetPlayerController().PlaySound(PlayerSounds.Sound.ZoomIn);
            GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.FirstPersonZooming);
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
        }
        
        protected override void OnExit()
        {
            GameMessenger.Get<MessageStartWeaponDisappearance>().Unsubscribe(this);
            base.OnExit();
        }

        protected override void OnDestroy()
        {
            // OnDestroy reuses OnExit to drop the subscription; this also runs base.OnExit before
            // base.OnDestroy.
            OnExit();
            
            base.OnDestroy();
        }
        
        #region Implementation of ISubscriber

        public void OnStartWeaponDisappearance()
        {
            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.ZoomIn(OnStopWeaponDisappearance);
        }
        #endregion

        /// <summary>
        /// Passed to ZoomIn as its completion callback, so the stop message goes out only after the
        /// zoom animation ends.
        /// </summary>
        private void OnStopWeaponDisappearance()
        {
            GameMessenger.Get<MessageStopWeaponDisappearance>().Send();
        }

        protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
        {
            yield return typeof(PlayerStateFirstPerson);
            yield return typeof(PlayerStateTransitionToRun);
            yield return typeof(PlayerStateRun);
        }

        protected override void OnPlayerMoveToNodeEvent()
        {
        }
    }
}
