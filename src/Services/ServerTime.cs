/*
 * Keeps an estimate of the server's UTC time. UpdateServerTime stores a server-reported time and
 * the local time it arrived, and sets the HasValidServerTime flag. From then on UtcNow advances by
 * RealTime.Delta on each Update. ApproximatelyUtcNow instead adds the local clock's elapsed time
 * to the last response. With the offline proxy flag set, both return the device's UTC clock.
 */
namespace Services
{
    using System;
    using Zenmetor.ContractKiller3;
    using UnityEngine;

    public class ServerTime : Service
    {
        public DateTime UtcNow
        {
            get
            {
                if (Env.flags.Has(EnvFlags.UsesOfflineProxy))  return DateTime.UtcNow;
                return _utcNow;
            }
        }

        public DateTime ApproximatelyUtcNow
        {
            get
            {
                if (Env.flags.Has(EnvFlags.UsesOfflineProxy)) return DateTime.UtcNow;
                // The elapsed part comes from DateTime.Now differences, so changing the device
                // clock shifts this estimate.
                return _lastResponsedUTCNow + (System.DateTime.Now - _lastResponsedLocalTime);
            }
        }

        public bool HasValidServerTime
        {
            get { return Env.flags.Has(EnvFlags.HasValidServerTime); }
        }

        private DateTime _utcNow;
        private DateTime _lastResponsedUTCNow;
        private System.DateTime _lastResponsedLocalTime;


        public ServerTime()
        {
            // Until the first server reply, ApproximatelyUtcNow is the device UTC time at
            // construction plus the local time elapsed since.
            _lastResponsedUTCNow = DateTime.UtcNow;
            _lastResponsedLocalTime = System.DateTime.Now;

        }

        public void UpdateServerTime(DateTime serverTime)
        {
            GlobalLogger.Info("RESPONDED ACTUAL SERVER TIME");
            _utcNow = serverTime;

            _lastResponsedUTCNow = serverTime;
            _lastResponsedLocalTime = System.DateTime.Now;

            Env.flags.Set(EnvFlags.HasValidServerTime);
        }

        public override void Update()
        {
            base.Update();

            int deltaInMs = Mathf.RoundToInt(Env.realTime.Delta * 1000);

            // The delta is rounded to whole milliseconds before adding, e.g. 0.0164 s adds 16 ms.
            // Before any UpdateServerTime, _utcNow advances from default(DateTime).
            _utcNow = _utcNow.Add(new TimeSpan(0, 0, 0, 0, deltaInMs));
        }
    }
}
