/*
 * Turns this object to face the main camera each frame, using the camera found at Start. It runs
 * in LateUpdate, after camera movement made during Update.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialBillboard : MonoBehaviour
    {
        private Transform _transform;
        private Transform _cameraTransform;

        private void Start()
        {
            _transform = gameObject.transform;
            _cameraTransform = Camera.main.transform;
        }
        private void OnDestroy()
        {
            _transform = null;
            _cameraTransform = null;
        }

        private void LateUpdate()
        {
            _transform.LookAt(_cameraTransform, Vector3.up);
        }
    }
}
