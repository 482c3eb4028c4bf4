/*
 * Service that reads the notification count on each Update and raises onNotificationsChangeCount
 * when the count differs from the last one reported.
 */
using System;

namespace Services
{
	public class HelpShift : Service
	{
		public event Action<int> onNotificationsChangeCount;

		private bool _paused;
		private int _lastCount;

		public int NotificationsCount
		{
			get { return ACS_Wrapper.Instance.NotificationCount; }
		}

		public void PauseDisplayNotifications()
		{
			_paused = true;
		}

		public void ResumeDisplayNotifications()
		{
			_paused = false;
		}

		public void TrackRevenueInUSD(float price)
		{
		}

		public override void Update()
		{
			int count = NotificationsCount;
			// While paused, _lastCount stays put, so a change made during the pause is reported
			// after resuming.
			if (_paused || count == _lastCount)
			{
				return;
			}
			_lastCount = count;
			onNotificationsChangeCount.InvokeEvent(count);
		}
	}
}
