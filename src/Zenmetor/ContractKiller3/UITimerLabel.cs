/*
 * Renders UITimer parts as one string on a LabelLocalization component on the same object.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

    [RequireComponent (typeof (UILabel))]
    public class UITimerLabel : UITimer
    {
        public LabelLocalization Label { get; private set; }

        private bool _wasInitialized = false;


        #region Time management

        void Awake()
        {
            // The flag lets UpdateView run Awake itself when it is called before Awake has run.
            if (!_wasInitialized)
            {
                _wasInitialized = true;
                Label = GetComponent<LabelLocalization>();
            }
        }

        protected override void UpdateView(int days, int hours, int minutes, int seconds)
        {
            if (!_wasInitialized)
            {
                Awake();
            }

            // Time format is days(two digit)hh:mm:ss
            var time = string.Format("{0:D2}:{1:D2}", minutes, seconds);
            if (Hours)
            {
                time = string.Format("{0:D2}:{1}", hours, time);

                if (Days)
                {
                    time = string.Format("{0:D2} {1}", days, time);
                }
            }

            Label.nonLocalizedText = time;
        }

        #endregion
    }
}
