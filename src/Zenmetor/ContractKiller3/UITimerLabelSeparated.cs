/*
 * Writes each UITimer unit to its own label, zero-padded to at least two digits.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

    /// <summary>
    /// Controller to display timer will different labels content in one container
    /// </summary>
    public class UITimerLabelSeparated : UITimer
    {
        public LabelLocalization DaysLabel;
        public LabelLocalization HoursLabel;
        public LabelLocalization MinutesLabel;
        public LabelLocalization SecondsLabel;

        protected override void UpdateView(int days, int hours, int minutes, int seconds)
        {
            // With Hours off, this holds total minutes and can exceed two digits.
            MinutesLabel.nonLocalizedText = minutes.ToString("d2");
            SecondsLabel.nonLocalizedText = seconds.ToString("d2");
            // The hours and days labels are written only when their flags are on, and may be left
            // unassigned otherwise.
            if (Hours)
            {
                HoursLabel.nonLocalizedText = hours.ToString("d2");

                if (Days)
                {
                    DaysLabel.nonLocalizedText = days.ToString("d2");
                }
            }
        }
    }
}
