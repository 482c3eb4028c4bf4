/*
 * Holds one lazily created client for shared use that tracks a connected flag and passes server
 * UTC heartbeat times on to OnUtcHeartbeat subscribers.
 */
using System;

namespace zenmetor.Telbeto
{
	public class TelbetoClient
	{
		static TelbetoClient instance;

		public static TelbetoClient Instance
		{
			get { return instance ?? (instance = new TelbetoClient()); }
		}

		public event Action<DateTime> OnUtcHeartbeat;

		bool connected;
		internal int connectionId;

		public void Connect()
		{
			connected = true;
			// Disconnect leaves this count as is.
			connectionId++;
		}

		public void Disconnect()
		{
			connected = false;
		}

		public bool IsConnected()
		{
			return connected;
		}

		internal void Heartbeat(DateTime serverUtcTime)
		{
			OnUtcHeartbeat.InvokeEvent(serverUtcTime);
		}
	}
}
