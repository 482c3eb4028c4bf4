/*
 * Keeps this camera's field of view in line with the current view type: it records the type from
 * view-change messages, and when a weapon appears or finishes disappearing it applies the
 * first-person camera's cached FOV in first-person views, or the configured CameraFOV value
 * otherwise.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    [RequireComponent(typeof(Camera))]
    public class PlayerCameraFOVController : MonoBehaviour, Message.ISubscriber, MessageStartWeaponAppearance.ISubscriber, MessageStopWeaponDisappearance.ISubscriber, MessageViewChangeImmediately.ISubscriber, MessageViewChangeStarted.ISubscriber
    {
        private float _firstPersonViewCameraFOV;

        private ViewType _currentViewType;

        private void Start()
        {
            // Cached once at start, so later changes to the first-person camera's FOV are not
            // seen.
            this._firstPersonViewCameraFOV = GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.fieldOfView;
            GameMessenger.Get<MessageStartWeaponAppearance>().Subscribe(this);
            GameMessenger.Get<MessageStopWeaponDisappearance>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeImmediately>().Subscribe(this);
            base.camera.fieldOfView = CameraFOV.Value;
        }
        
        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }
        
        public void OnStartWeaponAppearance()
        {
            ViewType viewType = this._currentViewType;
            // Any view other than ThirdPerson uses the first-person FOV here, unlike
            // OnStopWeaponDisappearance, which lists only FirstPerson and FirstPersonZooming.
            if (viewType != ViewType.ThirdPerson)
            {
                base.camera.fieldOfView = this._firstPersonViewCameraFOV;
            }
            else
            {
                base.camera.fieldOfView = CameraFOV.Value;
            }
        }
        
        public void OnStopWeaponDisappearance()
        {
            switch (this._currentViewType)
            {
                case ViewType.FirstPerson:
                case ViewType.FirstPersonZooming:
                    base.camera.fieldOfView = this._firstPersonViewCameraFOV;
                    break;
                default:
                    base.camera.fieldOfView = CameraFOV.Value;
                    break;
            }
        }
        
        public void OnViewChangeStarted(ViewType viewType)
        {
            // Both view messages only record the type; the FOV changes on the next weapon message.
            this._currentViewType = viewType;
        }
        
        public void OnViewChangeImmediately(ViewType viewType)
        {
            this._currentViewType = viewType;
        }
    }
}
