// Stand-in for Zenmetor.Platform.Networking: the connection state is set by the host, WiFi by default.
using System;

namespace Zenmetor.Platform
{
	public static class Networking
	{
		public enum InternetConnectionStatus
		{
			Offline,
			None,
			WiFi,
			WWAN
		}

		private static InternetConnectionStatus _status = InternetConnectionStatus.WiFi;

		public static event Action<InternetConnectionStatus> onConnectionStatusChanged;

		public static InternetConnectionStatus connectionStatus
		{
			get { return _status; }
			set
			{
				if (_status == value)
				{
					return;
				}
				_status = value;
				if (onConnectionStatusChanged != null)
				{
					onConnectionStatusChanged(value);
				}
			}
		}
	}
}
