/*
 * Adds a countdown label to the badge. The countdown takes the badge's text color on each Refresh
 * and can show the badge again while time remains.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BadgeVisualWithTimer : BadgeVisual
    {
        public UITimerLabel Timer;

        private UILabel _timer;

        public override void Refresh(string text, string backColor, string textColor)
        {
            base.Refresh(text, backColor, textColor);
            _timer.color = _label.color;
        }

        public void UpdateTimer(int time)
        {
            Timer.UpdateTimer(time);
            // Only a positive time activates the badge; zero or a negative value leaves the active
            // state that Refresh set.
            if (time > 0)
            {
                gameObject.SetActive(true);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _timer = Timer.gameObject.GetComponent<UILabel>();
        }
    }
}
