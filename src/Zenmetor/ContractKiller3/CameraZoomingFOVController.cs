/*
 * Drives this camera's field of view between a per-weapon zoom minimum and the default
 * CameraFOV.Value maximum, reacting to GameMessenger messages. Start captures the camera and the
 * maximum and subscribes. Weapon-change messages set the minimum, keyframe callbacks toggle
 * animation and choose the target FOV, and LateUpdate applies both every frame. Once a final
 * sequence starts, the class stops using its own values and copies the player camera's FOV
 * instead.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(Camera))]
    public class CameraZoomingFOVController : MonoBehaviour,
        MessageFinalSequence.ISubscriber, MessagePlayerWeaponChangeFinished.ISubscriber
    {
        #region Fields

        private Camera _camera;
        private bool _animating;
        private float _targetFOV;
        private float _minFOV;
        private float _maxFOV;
        /// <summary>
        /// Once set, this makes LateUpdate mirror the world camera and skip all zoom handling.
        /// </summary>
        private bool _synchWithWorldCamera;
        
        #endregion

        #region MessageFinalSequence.ISubscriber implementation

        /// <summary>
        /// Each keyframe call flips _animating. If the flip turns animation off, the minimum is
        /// applied at once; if it turns animation on, the minimum becomes the target.
        /// </summary>
        public void OnFirstKeyFrame()
        {
            _animating = !_animating;
            if(!_animating)
            {
                _camera.fieldOfView = _minFOV;
            }
            else
            {
                _targetFOV = _minFOV;
            }
        }

        /// <summary>
        /// Same toggle as OnFirstKeyFrame, but aimed at the default FOV, so the two keyframes zoom
        /// in and then back out.
        /// </summary>
        public void OnLastKeyFrame()
        {
            _animating = !_animating;
            if(!_animating)
            {
                _camera.fieldOfView = CameraFOV.Value;
            }
            else
            {
                _targetFOV = CameraFOV.Value;
            }
        }

        #endregion

        /// <summary>
        /// The first HUDTelescopicSlider under the weapon's HUD scope, inactive ones included,
        /// takes priority over the weapon's zoomingFov. Passing false changes only the minimum and
        /// leaves the current FOV alone.
        /// </summary>
        public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon)
        {
            HUDTelescopicSlider scope = null;
            if(weapon.HudScope != null)
            {
                HUDTelescopicSlider[] scopes = weapon.HudScope.GetComponentsInChildren<HUDTelescopicSlider>(true);
                if(scopes.Length > 0)
                {
                    scope = scopes[0];
                }
            }

            ChangeMinFov(scope != null ? scope.currentFOV : weapon.zoomingFov, false);
        }

        #region MessageFinalSequence.ISubscriber implementation

        public void OnFinalSequence(MessageFinalSequence.Type type)
        {
            if(type == MessageFinalSequence.Type.Started)
            {
                // Nothing in this class clears the flag again, so it stays in force until the
                // component is destroyed.
                _synchWithWorldCamera = true;
            }
        }
        #endregion

        #region Monobehaviour methods

        private void Start()
        {
            _camera = gameObject.camera;
            _animating = false;
            // _maxFOV is assigned only here, so later changes to CameraFOV.Value do not move the
            // upper bound.
            _targetFOV = _maxFOV = CameraFOV.Value;
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
        }

        private void OnDestroy()
        {
            _camera = null;
            GameMessenger.UnsubscribeFromAll(this);
        }

        private void LateUpdate()
        {
            if(_synchWithWorldCamera)
            {
                _camera.fieldOfView = GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView;
                return;
            }

            if(_animating)
            {
                // While animating, the current FOV is treated as a fraction t and mapped to min +
                // t*(max - min). For example, min 20, max 60 and t 0.5 give 40.
                _camera.fieldOfView = _minFOV + _camera.fieldOfView*(_maxFOV - _minFOV);
            }

            // Any FOV below the current minimum snaps to _targetFOV.
            if(_camera.fieldOfView < _minFOV)
            {
                _camera.fieldOfView = _targetFOV;
            }
        }

        #endregion

        public void ChangeMinFov(float newFOV, bool setCurrentFOV)
        {
            _minFOV = newFOV;

            // The current FOV jumps only when the caller asks for it, no animation is running, and
            // the target is already below the default FOV, meaning the view is zoomed.
            if (setCurrentFOV && !_animating && _targetFOV < CameraFOV.Value)
            {
                _targetFOV = _minFOV;
                _camera.fieldOfView = _minFOV;
            }
        }
    }
}
