/*
 * Player state for leaving the current spot and running to a node while the view changes to third
 * person. OnEnter announces the third-person view, blocks bomb activation, stops firing, hides in
 * cover, sends camera control false, moves toward the node stored by SetTargetNode, and hooks
 * animator callbacks. OnExit runs the one-shot end action, pops the animator speed and unhooks. A
 * StartWeaponDisappearance message hides the first-person weapon, reattaches it to third person
 * and then sends StopWeaponDisappearance. Particular view-transition animation events mark the
 * transition complete.
 */
using System;
using System.Collections.Generic;
using Zenmetor.CharacterActor;
using UnityEngine;
using Zenmetor.SoundManager;


namespace Zenmetor.ContractKiller3
{
    public class PlayerStateTransitionToRun : PlayerStateTransition,
        MessageStartWeaponDisappearance.ISubscriber,
        MessageViewTransitionAnimationEvent.ISubscriber
    {
        private AnimationBehaviour _animationBeh;
        /// <summary>
        /// Animator hashes: the first is compared as a parameter, the other two as base-layer
        /// transition tags.
        /// </summary>
        private static int END_FAST_MOTION_PARAMETER_ID = Animator.StringToHash("end_fast_motion");
        private static int END_FAST_MOTION_TRANSITION = Animator.StringToHash("leaving");
        private static int END_FAST_MOTION_JUMP_TRANSITION = Animator.StringToHash("jump");

        private float _lastAnimatorSpeed;

        private PlayerNode _targetNode;
        public void SetTargetNode(PlayerNode targetNode)
        {
            // The stored node is the end node resolved from the argument, and the run state
            // receives the same node. OnEnter moves toward whatever was stored here.
            _targetNode = PlayerNode.FindEndNode(targetNode);
            GetState<PlayerStateRun>().SetTargetNode(_targetNode);
        }
        
        private System.Action _endAction;
        /// <summary>
        /// The action runs once when the state exits and is then cleared.
        /// </summary>
        public void SetActionOnEndTransitionView(System.Action act)
        {
            _endAction = act;
        }

        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);
            
            GameMessenger.Get<MessageViewTransitionAnimationEvent>().Subscribe(this);
            GameMessenger.Get<MessageStartWeaponDisappearance>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.ThirdPerson);
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);

            GetPlayerController().WeaponController.Fire(false);

            _animationBeh = GetPlayerController().Protagonist.animationBehaviour;
            // When end_fast_motion fires while the state cannot switch yet, an animator speed of 0
            // is pushed, freezing the animation. OnExit pops the speed again.
            GetPlayerController().Protagonist.animationBehaviour.AddParameterWatch(END_FAST_MOTION_PARAMETER_ID, () =>
                                                                                                                      {
                                                                                                                          // make transition look faster
                                                                                                                          if(!IsStateReadyToSwitch())
                                                                                                                            _animationBeh.PushAnimatorSpeed(0);
                                                                                                                      });
            GetPlayerController().HideInCover(true);
            GameMessenger.Get<MessagePlayerMoving>().Send(true);
            // Subscribers such as PlayerCameraAngleDamper get the control-off flag and ease the
            // camera rather than following the look vector directly.
            GameMessenger.Get<MessagePlayerControllCamera>().Send(false);
            
            // The run state is flagged as already running before the move to the node starts.
            GetState<PlayerStateRun>().alreadyRun = true;
            
            GetPlayerController().MoveToNode(_targetNode);
            // Removed again in OnExit. The handler snaps the protagonist onto its node when the
            // leaving or jump transition tag ends.
            GetPlayerController().Protagonist.animationBehaviour.baseLayerTransitionTagEventEnd += CheckBaseLayerTransitionTag;
        }

        protected override void OnExit()
        {
            GetPlayerController().Protagonist.animationBehaviour.baseLayerTransitionTagEventEnd -= CheckBaseLayerTransitionTag;

            // The end action runs before the animator speed is restored and before the message
            // subscriptions are dropped.
            if(_endAction != null)
                _endAction();
            _endAction = null;

            _animationBeh.PopAnimatorSpeed();
            GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
            GameMessenger.Get<MessageStartWeaponDisappearance>().Unsubscribe(this);
            base.OnExit();
        }

        protected override void OnDestroy()
        {
            // Unsubscribing here as well covers destruction while the state is still entered.
            GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
            GameMessenger.Get<MessageStartWeaponDisappearance>().Unsubscribe(this);
            base.OnDestroy();
        }

        protected override IEnumerable<System.Type> GetStatesToSwitchToMoveToNode()
        {
            yield return typeof(PlayerStateThirdPerson);
            yield return typeof(PlayerStateMoveToNode);
        }

        protected override void OnPlayerMoveToNodeEvent()
        {
        }

        /// <summary>
        /// Check if transition tag is one of the tags used for end of transition to run
        /// </summary>
        /// <param name="tagID">Tag that is exited.</param>
        private void CheckBaseLayerTransitionTag(int tagID)
        {
                if (tagID == END_FAST_MOTION_TRANSITION || tagID == END_FAST_MOTION_JUMP_TRANSITION)
                {
                    // Position and facing are copied from the traveling behaviour's current node,
                    // read through an as-cast to PlayerNode.
                    PlayerNode lastNode = GetPlayerController().Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
                    GetPlayerController().Protagonist.transform.position = lastNode.transform.position;
                    GetPlayerController().Protagonist.transform.forward = lastNode.NodeForward;
                }
        }
        
        #region Implementation of ISubscriber
        /// <summary>
        /// Starts the first-person weapon hide; its callback continues the chain below.
        /// </summary>
        public void OnStartWeaponDisappearance()
        {
            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.DissapearWeapon(OnFirstPersonWeaponDissappeared);
        }
        #endregion

        /// <summary>
        /// Called when the hide animation finishes. Only after the weapon has moved to the
        /// third-person rig is the stop message sent, which view transitions wait for.
        /// </summary>
        public void OnFirstPersonWeaponDissappeared()
        {
            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
            GameMessenger.Get<MessageStopWeaponDisappearance>().Send();
        }

        #region Implementation of ISubscriber

        /// <summary>
        /// Either the shooting event or the hide-in-cover event marks the transition complete; all
        /// other events are ignored.
        /// </summary>
        public void OnViewTransitionAnimationEvent(ViewTransitionEvents animationEvent)
        {
            if(animationEvent == ViewTransitionEvents.FirstToThirdPlayerShoots ||
               animationEvent == ViewTransitionEvents.FirstToThirdPlayerHideInCover)
                _transitionComplete = true;
        }
        #endregion
    }
}
