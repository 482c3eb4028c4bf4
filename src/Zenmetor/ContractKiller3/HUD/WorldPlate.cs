/*
 * Base for HUD elements that follow a world point. Each LateUpdate, a subclass supplies a
 * position, which is mapped from the main camera into the HUD camera. The plate is then scaled by
 * distance and by the player camera's field of view. Awake reads the eight scale bounds from the
 * reference data, and finds the HUD camera once for all plates through a static field. Init and
 * Reset only show or hide the object.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public abstract class WorldPlate : MonoBehaviour
    {
        /// <summary>
        /// Shared by all plates. It is cleared when any plate is destroyed, so the next Awake looks
        /// it up again.
        /// </summary>
        private static Camera       _hudCamera      = null;

        private float   _minDistance;
        private float   _maxDistance;
        private float   _minDistanceMultiplyer;
        private float   _maxDistanceMultiplyer;

        private float   _minFov;
        private float   _maxFov;
        private float   _minFovMultiplyer;
        private float   _maxFovMultiplyer;

        protected abstract Vector3? GetWorldPosition();
        protected virtual void OnLateUpdate(bool visible) { }

        protected virtual void Awake()
        {
            if (_hudCamera == null)
            {
                _hudCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("HUD"));
                Assertion.Check(_hudCamera != null, "Cannot find HUD camera");
            }

            _minDistance                = Model.RefUtils.GetFloat(Env.play.reference, "unit_plate_min_distance");
            _maxDistance                = Model.RefUtils.GetFloat(Env.play.reference, "unit_plate_max_distance");
            _minDistanceMultiplyer      = Model.RefUtils.GetFloat(Env.play.reference, "unit_plate_min_distance_multiplyer");
            _maxDistanceMultiplyer      = Model.RefUtils.GetFloat(Env.play.reference, "unit_plate_max_distance_multiplyer");

            _minFov                     = Model.RefUtils.GetFloat(Env.play.reference, "unit_plate_min_fov");
            _maxFov                     = Model.RefUtils.GetFloat(Env.play.reference, "unit_plate_max_fov");
            _minFovMultiplyer           = Model.RefUtils.GetFloat(Env.play.reference, "unit_plate_min_fov_multiplyer");
            _maxFovMultiplyer           = Model.RefUtils.GetFloat(Env.play.reference, "unit_plate_max_fov_multiplyer");
        }


        protected virtual void LateUpdate()
        {
            var worldPosition = GetWorldPosition();
            if (worldPosition != null)
            {
                bool visible;
                float distance;
                // Gives the HUD-space point plus the distance and a visibility flag; a point that
                // is not visible gets zero scale.
                var wp = _hudCamera.TransformCoordFromMainCameraSpace(worldPosition.Value, out distance, out visible);

                float fov = GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView; 

                transform.position  = wp;
                float scale         = visible ? GetScale(distance, fov) : 0;
                transform.localScale = scale * Vector3.one;
            }
            else
            {
                // Without a position, the plate is collapsed to zero scale instead of being
                // deactivated, so LateUpdate keeps running.
                transform.localScale = Vector3.zero;
            }

            OnLateUpdate(true);
        }

        private void OnDestroy()
        {
            _hudCamera = null;
        }

        public virtual void Init()
        {
            gameObject.SetActive(true);
        }

        public virtual void Reset()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Multiplies two clamped interpolations. With distance bounds 10 and 50 and multipliers 1
        /// and 0.5, a distance of 30 gives k = 0.5 and a factor of 0.75. Mathf.Lerp clamps k, so
        /// distances beyond the bounds use the end multipliers; field of view works the same way.
        /// </summary>
        private float GetScale(float distance, float fov)
        {
            float res = 1;

            float k = NormalizeValue(_minDistance, _maxDistance, distance);
            res *= Mathf.Lerp(_minDistanceMultiplyer, _maxDistanceMultiplyer, k);

            float fovK = NormalizeValue(_minFov, _maxFov, fov);
            res *= Mathf.Lerp(_minFovMultiplyer, _maxFovMultiplyer, fovK);

            return res;
        }

        private static float NormalizeValue(float min, float max, float val)
        {
            return (val - min) / (max - min);
        }
    }
}
