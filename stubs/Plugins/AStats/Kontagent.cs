// Stand-in for the Kontagent stats SDK (Zenmetor.Plugins.AStats, Zenmetor.Kontagent): events that would leave the device are written to the log.
using System.Collections.Generic;
using System.Text;

namespace Zenmetor.Plugins.AStats
{
	public class KontagentEvent
	{
		public int? value;
		public int? level;
		public string st1;
		public string st2;
		public string st3;
		public readonly Dictionary<string, string> data = new Dictionary<string, string>();

		public KontagentEvent V(int? v) { value = v; return this; }
		public KontagentEvent L(int? l) { level = l; return this; }
		public KontagentEvent St1(string s) { st1 = s; return this; }
		public KontagentEvent St2(string s) { st2 = s; return this; }
		public KontagentEvent St3(string s) { st3 = s; return this; }

		public KontagentEvent AddData(Dictionary<string, string> d)
		{
			if (d != null)
			{
				foreach (var pair in d)
				{
					data[pair.Key] = pair.Value;
				}
			}
			return this;
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.AppendFormat("st1={0} st2={1} st3={2} v={3} l={4}", st1, st2, st3, value, level);
			foreach (var pair in data)
			{
				sb.AppendFormat(" {0}={1}", pair.Key, pair.Value);
			}
			return sb.ToString();
		}
	}

	public static class Kontagent
	{
		public static void LogEvent(string name, KontagentEvent e)
		{
			UnityEngine.Debug.Log("Kontagent event " + name + ": " + e);
		}

		public static void TrackRevenueInCents(int cents)
		{
			UnityEngine.Debug.Log("Kontagent revenue: " + cents + " cents");
		}
	}

	public static class AStats
	{
		public static class Kontagent
		{
			public static void StartSession()
			{
				UnityEngine.Debug.Log("Kontagent session started, user " + Zenmetor.Kontagent.Kontagent.GetUserID());
			}

			public static void RevenueTracking(int cents)
			{
				Zenmetor.Plugins.AStats.Kontagent.TrackRevenueInCents(cents);
			}
		}
	}
}

namespace Zenmetor.Kontagent
{
	public static class Kontagent
	{
		private static readonly string _userId = System.Guid.NewGuid().ToString("N");

		public static void StartSession(string key)
		{
			UnityEngine.Debug.Log("Kontagent session started, key " + key + ", user " + _userId);
		}

		public static string GetUserID()
		{
			return _userId;
		}
	}
}
