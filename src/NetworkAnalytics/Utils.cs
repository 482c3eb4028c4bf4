/*
 * Reads the "UseNetworkAnalytics" A/B testing flag as a bool, returning false with a warning when
 * the key is missing or its value is not a boolean literal.
 */
using System;
using System.Collections.Generic;

namespace NetworkAnalytics {
	
	public static class Utils {
		
		private const string NETWORK_ANALYTICS_KEY = "UseNetworkAnalytics";
		
		
		public static bool GetStateFromABTesting(Dictionary<string, string> abTesting) {
			string stateStr;
			// A missing key leaves stateStr null, making bool.Parse throw ArgumentNullException,
			// which is caught below.
			abTesting.TryGetValue(NETWORK_ANALYTICS_KEY, out stateStr);
			
			bool state = false;
			try {
				state = bool.Parse(stateStr);
			} catch (ArgumentNullException) {
				Event.Logger.Warn("No \"{0}\" key in ABTesting, NetworkAnalytics state is disabled", NETWORK_ANALYTICS_KEY);
			} catch (FormatException) {
				Event.Logger.Warn("Cannot parse \"{0}\" value of key \"{1}\" in ABTesting, NetworkAnalytics state is disabled", stateStr, NETWORK_ANALYTICS_KEY);
			}
			
			return state;
		}
	}
}
