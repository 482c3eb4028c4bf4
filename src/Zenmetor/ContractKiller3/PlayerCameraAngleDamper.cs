/*
 * Turns a look direction into a camera rotation. While the player controls the camera it returns
 * the exact look rotation; otherwise it eases from the transform's current rotation toward that
 * direction at a rate taken from RotationSpeedCurve. The control flag comes from
 * MessagePlayerControllCamera, subscribed in Awake and dropped in OnDestroy.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerCameraAngleDamper : MonoBehaviour, MessagePlayerControllCamera.ISubscriber
    {
        /// <summary>
        /// Evaluated at the remaining angle in degrees, so the turn speed can depend on how far off
        /// the target is.
        /// </summary>
        public AnimationCurve RotationSpeedCurve;
        public float AngleSpeed = 10;
        private Transform _transform;
        private bool _controllCamera = true;
        
        public Quaternion GetRotation(Vector3 lookVector)
        {
            if(_controllCamera)
            {
                return Quaternion.LookRotation(lookVector);
            }

            Quaternion a = _transform.rotation;
            Quaternion b = Quaternion.LookRotation(lookVector);
            
            float angle = Quaternion.Angle(a, b);
            // Degrees to turn this frame: the curve value at the current angle, times AngleSpeed,
            // times the frame time.
            float move = RotationSpeedCurve.Evaluate(angle) * AngleSpeed * Time.deltaTime;
            float param = 1;
            // Under 0.01 degrees, param stays 1 and the rotation snaps to the target. Otherwise
            // param is the fraction of the gap covered this frame; for example, angle 30, curve 1,
            // speed 10 and frame time 0.02 give a move of 0.2 and param of about 0.0067.
            if(angle > 0.01f)
            {
                param = Mathf.Clamp01(move / angle);
            }
            Quaternion rotation = Quaternion.Lerp(a, b, param);
            return rotation;
        }

        private void Awake()
        {
            _transform = transform;
            GameMessenger.Get<MessagePlayerControllCamera>().Subscribe(this);
        }

        private void OnDestroy()
        {
            _transform = null;
            GameMessenger.Get<MessagePlayerControllCamera>().Unsubscribe(this);
        }

        #region Implementation of MessagePlayerControllCamera.ISubscriber
        public void OnPlayerCameraControllStateChanged(bool controlling)
        {
            _controllCamera = controlling;
        }
        #endregion
    }
}
