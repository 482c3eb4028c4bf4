/*
 * Builds each analytics record as a dictionary with a shared envelope (app, environment, region,
 * account, stored user id, session id, sequence number, UTC time, country) plus the fields of
 * LogEvent or LogIAP, and puts it as JSON on the configured stream through AnalyticsStream.Put.
 * Caller data goes under one data key, so its keys never clash with the fixed fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Zenmetor.ZenmetorAnalytic
{
	public class AnalyticsClient
	{
		public enum AWSRegion
		{
			USEast1
		}

		private const string USER_ID_KEY = "ZenmetorAnalytic.UserId";

		private readonly AWSRegion _region;
		private readonly string _accountId;
		private readonly string _streamName;
		private readonly string _appName;
		private readonly string _env;
		/// <summary>
		/// Each new client instance gets a new session id.
		/// </summary>
		private readonly string _sessionId = Guid.NewGuid().ToString("N");
		private int _sequence;

		public AnalyticsClient(AWSRegion region, string accountId, string identityPoolId, string unauthRoleArn, string authRoleArn, string streamName, string appName, string env)
		{
			_region = region;
			_accountId = accountId;
			_streamName = streamName;
			_appName = appName;
			_env = env;
		}

		public string GetUserID()
		{
			// A missing or empty stored id is replaced by a new GUID and saved, so later calls and
			// later runs reuse it; the N format gives 32 hex digits without dashes.
			string id = PlayerPrefs.GetString(USER_ID_KEY, string.Empty);
			if (string.IsNullOrEmpty(id))
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(USER_ID_KEY, id);
				PlayerPrefs.Save();
			}
			return id;
		}

		public void LogEvent(string name, string st1, string st2, string st3, int level, int value, Dictionary<string, object> data)
		{
			var record = NewRecord("event", data);
			record["name"] = name;
			record["st1"] = st1;
			record["st2"] = st2;
			record["st3"] = st3;
			record["level"] = level;
			record["value"] = value;
			Send(record);
		}

		public void LogIAP(int priceInUSCents, string productId, string missionId, string missionType, string tier, int hcBalance, int scBalance, int secondsInGame, Dictionary<string, object> data)
		{
			var record = NewRecord("iap", data);
			record["price_cents"] = priceInUSCents;
			record["product_id"] = productId;
			record["mission_id"] = missionId;
			record["mission_type"] = missionType;
			record["tier"] = tier;
			record["hc_balance"] = hcBalance;
			record["sc_balance"] = scBalance;
			record["seconds_in_game"] = secondsInGame;
			Send(record);
		}

		private Dictionary<string, object> NewRecord(string type, Dictionary<string, object> data)
		{
			// seq starts at 0 and rises with each record this instance builds, across both record
			// kinds; time uses the round-trip ISO 8601 format, and null data becomes an empty
			// object.
			return new Dictionary<string, object>
			{
				{ "type", type },
				{ "app", _appName },
				{ "env", _env },
				{ "region", _region.ToString() },
				{ "account", _accountId },
				{ "user_id", GetUserID() },
				{ "session_id", _sessionId },
				{ "seq", _sequence++ },
				{ "time", DateTime.UtcNow.ToString("o") },
				{ "country", Zenmetor.Geolocation.Locator.countryCode },
				{ "data", data ?? new Dictionary<string, object>() }
			};
		}

		private void Send(Dictionary<string, object> record)
		{
			AnalyticsStream.Put(_streamName, JsonConvert.SerializeObject(record));
		}
	}
}
