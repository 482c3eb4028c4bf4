/*
 * Abstract countdown display: splits a seconds count into units according to the Hours and Days
 * flags and lets subclasses render the parts.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class UITimer : MonoBehaviour
    {
        public bool Hours = true;
        public bool Days = false;

        
        #region Time management

        int _time = 0;
        // Update timer
        public void UpdateTimer(int time)
        {
            // Negative or unchanged times are ignored; since _time starts at 0, an initial
            // UpdateTimer(0) draws nothing.
            if (time < 0 || time == _time) return;
            SetTimer(time);
        }

        protected abstract void UpdateView(int days, int hours, int minutes, int seconds);
        
        private void SetTimer(int time)
        {
            _time = time;

            // E.g. 90061 seconds with both flags on gives 1 s, then 1501 min → 1 min, 25 h → 1 h,
            // 1 day; with Hours off, minutes stays 1501.
            int seconds = time % 60;
            time /= 60;

            int minutes = time;
            int hours = 0;
            int days = 0;

            if (Hours)
            {
                minutes = time % 60;
                time /= 60;
                hours = time;

                if (Days)
                {
                    hours = time % 24;
                    time /= 24;
                    days = time;
                }
            }

            UpdateView(days, hours, minutes, seconds);
        }

        #endregion
    }

}
