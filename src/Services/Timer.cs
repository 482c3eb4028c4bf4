/*
 * Turns millisecond deltas passed to Tick into OnTick calls, one per full period.
 */
namespace Services
{
    using System;

    public class Timer
    {
        public readonly float periodMs;
        public Action OnTick;
        private float _elapsedMs;

        public Timer(float periodMs)
        {
            this.periodMs = periodMs;
        }

        public void Tick(int deltaInMs)
        {
            _elapsedMs += deltaInMs;
            // Keeps the remainder: with a period of 100 and 30 stored, Tick(250) fires twice and
            // keeps 80. A period of zero or less never fires.
            while (periodMs > 0 && _elapsedMs >= periodMs)
            {
                _elapsedMs -= periodMs;
                OnTick.InvokeEvent();
            }
        }
    }
}
