/*
 * Samples Time.realtimeSinceStartup once per Update and exposes it as SinceStartup, with the
 * difference from the previous sample as Delta, so other services share one per-frame measurement.
 */
namespace Services
{
    using Zenmetor.ContractKiller3;
    using UnityEngine;

    public class RealTime : Service
    {
        public float Delta { get; private set; }

        public float SinceStartup
        {
            get { return _lastUpdateTime; }
        }

        private float _lastUpdateTime;

        public RealTime()
        {
        }

        public override void Update()
        {
            base.Update();

            float timeSinceStartup = Time.realtimeSinceStartup;

            // On the first Update _lastUpdateTime is still 0, so Delta equals the whole time since
            // startup.
            Delta = timeSinceStartup - _lastUpdateTime;
            _lastUpdateTime = timeSinceStartup;
        }
    }
}
