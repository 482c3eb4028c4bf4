/*
 * Switches the player camera between normal player control and a cutscene mode where the camera is
 * parented to a supplied dummy transform. Init caches the camera controller and SetCameraDummy
 * supplies the transforms; both must happen before SetDummyCamera for the dummy to take effect.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
    public class CutsceneCameraController : MonoBehaviour
    {
        private PlayerCameraController _cameraController;

        private Transform _cameraDummy;

        /// <summary>
        /// Its local x position drives the field of view in dummy mode.
        /// </summary>
        private Transform _cameraFOVDummy;

        private TypeCameraControll _cameraControllType;

        private enum TypeCameraControll
        {
            Standard,
            FromDummy
        }

        public void Init()
        {
            _cameraController = GameplayController.PlayerController.PlayerCameraController;
        }

        public void SetCameraDummy(Transform dummy, Transform fovDummy)
        {
            _cameraDummy = dummy;
            _cameraFOVDummy = fovDummy;
        }

        public void SetStandardCamera(bool withMotion)
        {
            _cameraControllType = TypeCameraControll.Standard;

            GameplayController.PlayerController.PlayerCameraController.SetControl(withMotion);
            GameplayController.PlayerController.SetPlayerModelVisibility(true);
        }

        public void SetDummyCamera()
        {
            _cameraControllType = TypeCameraControll.FromDummy;

            GameplayController.PlayerController.PlayerCameraController.SetControl(false);
            // Detaching first means the camera stays free in the world if no dummy has been set.
            _cameraController.Camera.transform.parent = null;
            GameplayController.PlayerController.SetPlayerModelVisibility(true);

            DummyControllCamera();
        }

        private void DummyControllCamera()
        {
            if (_cameraDummy != null)
            {
                _cameraController.Camera.transform.parent = _cameraDummy;                
                _cameraController.Camera.transform.localPosition = Vector3.zero;
                // The camera sits at the dummy's origin, turned 180 degrees about the dummy's Y
                // axis.
                _cameraController.Camera.transform.localRotation = Quaternion.Euler(0, 180, 0);

                if (_cameraFOVDummy != null)
                {
                    // For a local x of -0.01 this gives -(80 * -0.01 * 57.2958), about 45.8
                    // degrees.
                    _cameraController.Camera.fieldOfView = -(80 * _cameraFOVDummy.localPosition.x * Mathf.Rad2Deg);
                }
            }
        }
    }
}
