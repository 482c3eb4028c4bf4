/*
 * Shakes the player camera when the protagonist takes damage. Each hit picks a random profile from
 * the explosion or fire list and restarts its timer. Update advances the timer and clears the
 * shake once it passes the profile length. LateUpdate samples every curve at normalized time
 * (elapsed / length) and applies only the change since the last frame to the shake centre
 * position, its roll, and the hands rotation, while FOV is set as a base value plus the current
 * delta. An explosion shake cannot be replaced by a non-explosive hit until it ends.
 */
namespace Zenmetor.ContractKiller3
{
    using Zenmetor.Destructible;
    using Zenmetor.SoundManager;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class PlayerCameraShakeController : MonoBehaviour
    {
        public Transform shakeCenter;

        public Transform handsShakeCenter;

        public PlayerViewController viewController;

        public PlayerCameraController cameraController;

        public List<ShakeSettings> fireShake;

        public List<ShakeSettings> explosionShake;

        public string hitSound;

        private ShakeSettings _currentShake;

        private float _shakeTime;

        private bool _onFire;

        private bool _onExplosion;

        private float _lastRollDelta;

        private float _lastXDelta;

        private float _lastYDelta;

        private float _lastZDelta;

        private float _lastFOVDelta;

        private float _lastHandsXRotationDelta;

        private float _normalFOV;

        private Quaternion _normalHandsRotation;

        /// <summary>
        /// The base FOV and hands rotation are cached before ClearShake, which restores them.
        /// </summary>
        private void Start()
        {
            this._normalFOV = cameraController.Camera.fieldOfView;
            this._normalHandsRotation = this.handsShakeCenter.localRotation;
            this._onFire = false;
            this.ClearShake();
            GameplayController.PlayerController.Protagonist.destructible.receiveDamageEvent += this.UnitRecievedDamage;
        }
        
        private void UnitRecievedDamage(Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            bool flag = damage is ExplosiveDamageDescription;
            // An explosive hit always restarts the shake; a non-explosive hit restarts it only
            // when no explosion shake is running. The hit sound plays in both cases.
            if (flag || !this._onExplosion)
            {
                this._onExplosion = flag;
                this._shakeTime = 0f;
                this._onFire = true;
                this._currentShake = this.GetNewShake(flag);
            }
            this.PlaySound(this.hitSound);
        }
        
        private void ClearShake()
        {
            this.shakeCenter.localPosition = Vector3.zero;
            this.shakeCenter.localRotation = Quaternion.identity;
            this.handsShakeCenter.localRotation = this._normalHandsRotation;
            this.cameraController.Camera.fieldOfView = this._normalFOV;
        }
        
        private void Update()
        {
            if (this._onFire && this._currentShake != null)
            {
                this._shakeTime += Env.realTime.Delta;
                // Clamping the time to the length keeps the normalized curve time at 1 after the
                // shake ends.
                if (this._shakeTime > this._currentShake.length)
                {
                    this._onFire = false;
                    this._onExplosion = false;
                    this._shakeTime = this._currentShake.length;
                    this.ClearShake();
                }
            }
        }
        
        private void LateUpdate()
        {
            // Detects outside FOV changes: when the current FOV minus the last applied delta no
            // longer matches the base, the current FOV becomes the new base. Example: base 60 with
            // delta 2 expects 62; if something sets 50, the base becomes 50.
            if (!object.Equals(this._normalFOV, this.cameraController.Camera.fieldOfView - this._lastFOVDelta))
            {
                this._normalFOV = this.cameraController.Camera.fieldOfView;
            }
            if (this._currentShake != null)
            {
                float rollDelta = this.GetRollDelta();
                float xdelta = this.GetXDelta();
                float ydelta = this.GetYDelta();
                float zdelta = this.GetZDelta();
                float fovdelta = this.GetFOVDelta();
                float handsXRotationDelta = this.GetHandsXRotationDelta();
                // Applying only the change since the last frame leaves other movement of the shake
                // centre intact.
                this.shakeCenter.localPosition += this.shakeCenter.right * (xdelta - this._lastXDelta);
                this.shakeCenter.localPosition += this.shakeCenter.up * (ydelta - this._lastYDelta);
                this.shakeCenter.localPosition += this.shakeCenter.forward * (zdelta - this._lastZDelta);
                this.shakeCenter.Rotate(Vector3.forward, rollDelta - this._lastRollDelta);
                this.handsShakeCenter.Rotate(Vector3.right, handsXRotationDelta - this._lastHandsXRotationDelta);
                this.cameraController.Camera.fieldOfView = this._normalFOV + fovdelta;
                this._lastRollDelta = rollDelta;
                this._lastXDelta = xdelta;
                this._lastYDelta = ydelta;
                this._lastZDelta = zdelta;
                this._lastFOVDelta = fovdelta;
                this._lastHandsXRotationDelta = handsXRotationDelta;
            }
        }
        
        private float GetRollDelta()
        {
            float result = 0f;
            if (this._currentShake != null)
            {
                result = this._currentShake.rollCurve.Evaluate(this._shakeTime / this._currentShake.length);
            }
            return result;
        }
        
        /// <summary>
        /// The hands tilt only when the view is not third person; otherwise the delta is 0.
        /// </summary>
        private float GetHandsXRotationDelta()
        {
            float result = 0f;
            if (this._currentShake != null && this.viewController.GetView() != ViewType.ThirdPerson)
            {
                result = this._currentShake.handsXRotationCurve.Evaluate(this._shakeTime / this._currentShake.length);
            }
            return result;
        }
        
        private float GetXDelta()
        {
            float result = 0f;
            if (this._currentShake != null)
            {
                result = this._currentShake.xCurve.Evaluate(this._shakeTime / this._currentShake.length);
            }
            return result;
        }
        
        private float GetYDelta()
        {
            float result = 0f;
            if (this._currentShake != null)
            {
                result = this._currentShake.yCurve.Evaluate(this._shakeTime / this._currentShake.length);
            }
            return result;
        }
        
        private float GetZDelta()
        {
            float result = 0f;
            if (this._currentShake != null)
            {
                result = this._currentShake.zCurve.Evaluate(this._shakeTime / this._currentShake.length);
            }
            return result;
        }
        
        private float GetFOVDelta()
        {
            float result = 0f;
            if (this._currentShake != null)
            {
                result = this._currentShake.fovCurve.Evaluate(this._shakeTime / this._currentShake.length);
            }
            return result;
        }
        
        /// <summary>
        /// Resets all shake effects before choosing. Random.Range with int bounds excludes the
        /// upper bound, so any list index can be picked. Returns null when the matching list is
        /// null or empty, which leaves Update and LateUpdate idle.
        /// </summary>
        private ShakeSettings GetNewShake(bool explosion)
        {
            this.ClearShake();
            if ((this.fireShake != null && this.fireShake.Count > 0 && !explosion) || (this.explosionShake != null && this.explosionShake.Count > 0 && explosion))
            {
                return explosion ? this.explosionShake[UnityEngine.Random.Range(0, this.explosionShake.Count)] : this.fireShake[UnityEngine.Random.Range(0, this.fireShake.Count)];
            }
            return null;
        }
        
        private void PlaySound(string soundID)
        {
            // Null or empty sound IDs are skipped.
            if (!string.IsNullOrEmpty(soundID))
            {
                ISoundEffectInstance effectInstance = SoundManager.Instance.GetEffectInstance(soundID);
                effectInstance.Play();
            }
        }

        /// <summary>
        /// One shake profile: each curve is sampled over normalized time from 0 to 1, and length is
        /// the duration in the same units as the timer that Update advances.
        /// </summary>
        [Serializable]
        public class ShakeSettings
        {
            public AnimationCurve rollCurve;

            public AnimationCurve xCurve;

            public AnimationCurve yCurve;

            public AnimationCurve zCurve;

            public AnimationCurve fovCurve;

            public AnimationCurve handsXRotationCurve;

            public float length;
        }
    }
}
