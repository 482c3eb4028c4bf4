/*
 * Counts down to a watchdog item's expiration using server time, rewriting the label only when the
 * whole-second remainder changes.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class WatchdogTimerPlate : MonoBehaviour
	{
		public LabelLocalization Label;

		private DateTime _expiration;
		private int _timeLeft;

		public void Init(WatchdogItem item)
		{
			_expiration = item.ExpirationTime;

			UpdateLabel();
		}

		void Update()
		{
			UpdateLabel();
		}

		private void UpdateLabel()
		{
			int timeLeft = GetTimeLeft();
			if (_timeLeft != timeLeft)
			{
				_timeLeft = timeLeft;
				Label.nonLocalizedText = FormatTime(_timeLeft);
			}
		}

		private int GetTimeLeft()
		{
			// Fractional seconds are truncated, and expirations already past clamp to 0.
			int timeLeft = (int)_expiration.Subtract(Env.serverTime.UtcNow).TotalSeconds;
			return timeLeft > 0 ? timeLeft : 0;
		}

		private static string FormatTime(int seconds)
		{
			int hours = 0;
			int minutes = 0;

			// 3725 seconds gives 62 minutes and 5 seconds, then 1 hour and 2 minutes, shown as
			// "01:02:05". Hours above 99 print more digits.
			if (seconds >= 60)
			{
				minutes = seconds/60;
				seconds -= minutes*60;
			}
			if (minutes >= 60)
			{
				hours = minutes/60;
				minutes -= hours*60;
			}

			return String.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
		}
	}
}
