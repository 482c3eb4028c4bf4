/*
 * Previews a projectile's path under gravity and hands the sampled points to a subclass to draw.
 * Awake derives the integration step, the per-step velocity change from gravity and how many steps
 * fall between two sampled points, then calls Init so the subclass can size its geometry before
 * any update. UpdateTrajectory integrates from a launch position and velocity, records _stepsCount
 * points through SetPosition, and calls PostUpdate once. Load builds an instance from a named
 * Resources prefab, and Show, Hide and IsActive work on its GameObject.
 */
using System;
using Zenmetor;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class BallisticTrajectory : MonoBehaviour
    {
        public float _duration = 4.0f;
        public int _stepsCount = 64;

        float _dt;
        int _updatesPerVertexCount;
        Vector3 _da;

        const string PREFAB_TEMPLATE_PATH = "Weapons/Prefabs/Trajectory/{0}";

        #region Public methods

        static public BallisticTrajectory Load(string trajectoryName)
        {
            // load prefab
            string prefabPath = string.Format(PREFAB_TEMPLATE_PATH, trajectoryName);
            UnityEngine.Object prefabObject = Resources.Load(prefabPath);
            Assertion.Check(prefabObject != null, "Cannot load trajectory prefab from \"{0}\"", prefabPath);

            // instantiate
            var gameObject = GameObject.Instantiate(prefabObject) as GameObject;

            // get component
            var trajectory = gameObject.GetComponent<BallisticTrajectory>();
            Assertion.Check(trajectory != null, "Cannot find BallisticTrajectory component in \"{0}\"", prefabPath);

            return trajectory;
        }

        public void UpdateTrajectory(Vector3 position, Vector3 velocity)
        {
            if (!enabled)
            {
                return;
            }

            // Swift simulation
            for (int i = 0; i < _stepsCount; ++i)
            {
                // The point is recorded before advancing, so point 0 is the launch position
                // itself.
                SetPosition(i, position);

                for (int j = 0; j < _updatesPerVertexCount; ++j)
                {
                    // Velocity is updated before position within each step, matching the order of
                    // a fixed-step Euler integrator.
                    velocity += _da;
                    position += _dt * velocity;
                }
            }

            PostUpdate();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        #endregion

        #region Protected methods

        protected abstract void Init(int stepsCount);

        protected abstract void SetPosition(int id, Vector3 pos);

        protected abstract void PostUpdate();

        #endregion

        #region Private methods

        private void Awake()
        {
            float updatesCount = _duration / Time.fixedDeltaTime;
            // Integer truncation: with _duration 4, a 0.02 s fixed step and 64 points, 200 steps /
            // 64 = 3.125 gives 3, so the path covers 64 × 3 × 0.02 = 3.84 s. If the duration is
            // shorter than _stepsCount fixed steps, this is 0 and every point equals the start
            // position.
            _updatesPerVertexCount = (int)(updatesCount / _stepsCount);

            _dt = Time.fixedDeltaTime;
            // Gravity is premultiplied by dt so the inner loop only adds it.
            _da = _dt * Physics.gravity;

            Init(_stepsCount);
        }

        #endregion
    }
}
