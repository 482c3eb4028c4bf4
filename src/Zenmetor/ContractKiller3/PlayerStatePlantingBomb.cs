/*
 * Runs bomb planting. On entry it takes camera control from the player, stops the camera animation
 * and puts away whatever the previous state held; each frame it then eases the camera toward the
 * current node's camera placement. The three ways out handled here are a finished bomb animation,
 * an interrupt input and a move to another node. Each calls FinishPlantBomb, which restores the
 * saved camera pose, before queuing the next states.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStatePlantingBomb : PlayerState, MessageInput.ISubscriber, MessageBombAnimationFinished.ISubscriber, MessagePlayerMoveToNode.ISubscriber
    {
        PlayerCameraController _cameraController;
        /// <summary>
        /// Must be set through SetBaseState before entry; OnExit clears it, so each visit needs it
        /// set again.
        /// </summary>
        private Type _baseState = null;
        /// <summary>
        /// Lerp factor per second: at 60 frames a second, each frame covers 3/60, about 5%, of the
        /// remaining rotation; the moving speed works the same way for position.
        /// </summary>
        private static float CAMERA_ROTATION_SPEED = 3;
        private static float CAMERA_MOVING_SPEED = 3;
        /// <summary>
        /// Camera pose saved when planting starts and put back by FinishPlantBomb.
        /// </summary>
        private Vector3 _baseCameraPosition;
        private Quaternion _baseCameraRotation;
        /// <summary>
        /// The current node's camera placement, which the camera eases toward.
        /// </summary>
        private Transform _cameraDestinationPlacement;


        //*===========================================================================*

        #region Public
        public PlayerStatePlantingBomb()
        {
        }

        public void SetBaseState(Type baseState)
        {
            _baseState = baseState;
        }
        #endregion

        #region Internal PlayerState Overrides
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);

            _cameraController = GetPlayerController().PlayerCameraController;

            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessageBombAnimationFinished>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);

            // Sends a fire release so any held fire stops before planting begins.
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            
            _cameraController.SetControl(false);
            
            // Camera animation is stopped and disabled while OnUpdate eases the camera; OnExit
            // enables it again.
            _cameraController.Camera.animation.Stop();
            _cameraController.Camera.animation.enabled = false;

            _cameraDestinationPlacement = (GetPlayerController().Protagonist.travelingBehaviour.CurrentNode as PlayerNode).CameraObjectPlacement;

            // Coming from first person, a first-person weapon change or a shot, the view is
            // announced as changing to third person and the first-person weapon fades out.
            if (_baseState == typeof(PlayerStateFirstPerson)
                || _baseState == typeof(PlayerStateChangeWeapon1)
                || _baseState == typeof(PlayerStateFire))
            {
                GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.ThirdPerson);
                (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.DissapearWeapon(()=>{GameMessenger.Get<MessageStopWeaponDisappearance>().Send();});
            }
            else if (_baseState == typeof(PlayerStatePrepareToThrow))
            {
                // Coming from throw preparation, the consumable weapon is hidden first;
                // onHideComplete then brings the regular weapon back and leaves cover.
                GetPlayerController().ConsumableWeaponController.HideCurrent(onHideComplete);
            }
            else
            {
                // Any other base state, including none, just leaves cover.
                GetPlayerController().HideInCover(false);
            }
            
            // The pose is saved here, before the first OnUpdate starts moving the camera.
            StartPlantBomb();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Both lerps close a fraction of the gap each frame, so the camera approaches the
            // placement gradually rather than snapping to it.
            _cameraController.Camera.transform.forward = Vector3.Lerp(_cameraController.Camera.transform.forward, _cameraDestinationPlacement.forward, Time.deltaTime * CAMERA_ROTATION_SPEED);
            _cameraController.Camera.transform.position = Vector3.Lerp(_cameraController.Camera.transform.position, _cameraDestinationPlacement.position, Time.deltaTime * CAMERA_MOVING_SPEED);
        }

        protected override void OnExit()
        {
            _cameraController.Camera.animation.enabled = true;
            _baseState = null;
            GameMessenger.UnsubscribeFromAll(this);

            base.OnExit();
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);

            base.OnDestroy();
        }
        #endregion

        #region Private
        private void onHideComplete()
        {
            // Restores the regular weapon the same way PlayerStateHideThrowable's callback does,
            // then leaves cover.
            var playerNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
            GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint( playerNode.transform.position, playerNode.NodeForwardRotation );

            GetPlayerController().WeaponController.CurrentWeapon.gameObject.SetActive( true );
            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ChangeToWeapon();
            GetPlayerController().HideInCover(false);
        }
        #endregion

        #region MessagePlayerMoveToNode.ISubscriber implementation
        public void OnPlayerMoveToNode(PlayerNode node)
        {
            // A move while not standing to shoot is dropped; otherwise the camera is restored
            // before the run states are queued.
            if (!(GameplayController.PlayerController.Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
            {
                return;
            }

            FinishPlantBomb();
            MoveToNode(node);
        }
        #endregion

        #region MessageInput.ISubscriber implementation
        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if (pressed)
            {
                ProcessPressed(inputType);
            }
        }
        #endregion 

        #region MessageBombAnimationFinished.ISubscriber implementation
        /// <summary>
        /// The finished animation restores the camera and returns to third person through the
        /// transition state.
        /// </summary>
        public void OnBombAnimationFinished()
        {
            FinishPlantBomb();
            SwitchToThirdPerson();
        }
        #endregion

        #region Public input messages processing.
        public void ProcessPressed(MessageInput.Type inputType)
        {
            switch (inputType)
            {
                case MessageInput.Type.InterruptBombPlanting:
                    // Interrupting needs the same standing check as moving.
                    if ((GetPlayerController().Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
                    {
                        InterruptBombPlanting();
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Private
        private void MoveToNode(PlayerNode node)
        {
            (GetState(typeof(PlayerStateTransitionToRun)) as PlayerStateTransitionToRun).SetTargetNode(node);
            StateNeedToBeChangedTo(new Type[]{
                typeof(PlayerStateTransitionToRun), 
                typeof(PlayerStateRun)
            });
        } 

        private void SwitchToThirdPerson()
        {
            StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateTransitionTo3), typeof(PlayerStateThirdPerson)});
        }

        /// <summary>
        /// Like a finished animation, but MessageBombPlantingInterrupted is sent between restoring
        /// the camera and queuing third person.
        /// </summary>
        private void InterruptBombPlanting()
        {
            FinishPlantBomb();
            GameMessenger.Get<MessageBombPlantingInterrupted>().Send();
            SwitchToThirdPerson();
        }

        private void StartPlantBomb()
        {
            // Position comes from the controller's last updated camera position, while rotation is
            // read from the camera itself.
            _baseCameraPosition = _cameraController.lastUpdatedCameraPosition;
            _baseCameraRotation = _cameraController.Camera.transform.rotation;
        }

        /// <summary>
        /// Puts the saved pose back, returns camera control and goes back into cover.
        /// </summary>
        private void FinishPlantBomb()
        {
            _cameraController.Camera.transform.position = _baseCameraPosition;
            _cameraController.Camera.transform.rotation = _baseCameraRotation;
            _cameraController.SetControl(true);

            GetPlayerController().HideInCover(true);
        }
        #endregion
    }//end of PlayerStatePlantingBomb
}//end of namespace Zenmetor.ContractKiller3
