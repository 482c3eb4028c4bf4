/*
 * Holds the global A/B test parameters. The static constructor gives each install a random id from
 * 0 to 99, stores it in PlayerPrefs on first run and reuses it afterwards. It also puts the id
 * into parameters as "__RandomId".
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ABTesting
{
	public static class ABTesting
	{
		public class Parameters
		{
			private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

			public object this[string key]
			{
				get
				{
					object value;
					// Missing keys read as null.
					return _values.TryGetValue(key, out value) ? value : null;
				}
			}

			public void Set(string key, object value)
			{
				_values[key] = value;
			}

			public Dictionary<string, object> ToDictionary()
			{
				// Returns a copy, so callers cannot change the stored values through it.
				return new Dictionary<string, object>(_values);
			}
		}

		private const string RANDOM_ID_KEY = "ABTesting.__RandomId";

		public static readonly Parameters parameters = new Parameters();

		static ABTesting()
		{
			int randomId = PlayerPrefs.GetInt(RANDOM_ID_KEY, -1);
			// The default of -1 means no id has been stored yet.
			if (randomId < 0)
			{
				randomId = Random.Range(0, 100);
				PlayerPrefs.SetInt(RANDOM_ID_KEY, randomId);
				PlayerPrefs.Save();
			}
			parameters.Set("__RandomId", randomId);
		}
	}
}
