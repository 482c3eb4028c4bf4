/*
 * Resolves an A/B test variant by passing a copy of the global parameters to ABTestingServer under
 * the given CGS code. On failure it falls back to a variant named "Default" that carries a copy of
 * the defaults, or returns null when there are no defaults. The outcome is reported through the
 * optional static log delegate.
 */
using System.Collections.Generic;

namespace Zenmetor.ABTesting
{
	public class TelbetoABTestingResolver : IABTestingResolver
	{
		public delegate void LogEventDelegate(string name, string st1, string st2, string st3, int? level, int? value, Dictionary<string, string> data);

		/// <summary>
		/// While this is null, the resolver logs nothing.
		/// </summary>
		public static LogEventDelegate regularLogEventFallback;

		private readonly string _cgsCode;
		private readonly int _timeout;
		private readonly Dictionary<string, string> _defaults;

		public TelbetoABTestingResolver(string cgsCode, int timeout, Dictionary<string, string> defaults)
		{
			_cgsCode = cgsCode;
			_timeout = timeout;
			_defaults = defaults;
		}

		public ABTestingResolution Resolve()
		{
			string variantId;
			Dictionary<string, string> data;
			if (!ABTestingServer.Resolve(_cgsCode, ABTesting.parameters.ToDictionary(), out variantId, out data))
			{
				Log("AB_TESTING_FAILED", _cgsCode);
				if (_defaults == null)
				{
					return null;
				}
				variantId = "Default";
				data = new Dictionary<string, string>(_defaults);
			}
			Log("AB_TESTING_RESOLVED", variantId);
			return new ABTestingResolution { VariantId = variantId, Data = data };
		}

		private void Log(string name, string detail)
		{
			if (regularLogEventFallback != null)
			{
				// Each event passes "APP" as st1 and the event name again as st2, with the timeout
				// as its only data entry.
				regularLogEventFallback(name, "APP", name, detail, null, null, new Dictionary<string, string> { { "timeout", _timeout.ToString() } });
			}
		}
	}
}
