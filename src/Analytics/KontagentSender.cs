/*
 * Forwards analytics to a Kontagent plugin. LoadFromConfigs overrides the default keys and the
 * enabled flag from an environment result and, when enabled, starts a session through Init. Events
 * are built with a chained KontagentEvent, and any exception raised while logging one is caught
 * and written to the Unity log, so it never reaches the caller. Revenue tracking passes on only
 * the price in cents.
 */
using Zenmetor.Plugins.AStats;

namespace Analytics
{
    public class KontagentSender : IAnalyticSender
    {
        private bool _initialized;
        
        public string						kontagentIdQA 				= "YOUR_KONTAGENT_QA_KEY";
        public string						kontagentIdPROD 				= "YOUR_KONTAGENT_PROD_KEY";

		/// <summary>
		/// Returns kontagentIdPROD whatever kontagentIdQA holds.
		/// </summary>
		public string kontagentId
		{
			get { return kontagentIdPROD; }
		}

		public bool	enabled { get; set; }

		public void LoadFromConfigs(Services.DCPGetEnvironment.Result result)
		{
            if (!string.IsNullOrEmpty(result.environmentState.kontagentIdQA))
            {
                kontagentIdQA = result.environmentState.kontagentIdQA;
            }
            if (!string.IsNullOrEmpty(result.environmentState.kontagentIdPROD))
            {
                kontagentIdPROD = result.environmentState.kontagentIdPROD;
            }

            // An empty or missing config value leaves the sender enabled. bool.Parse accepts only
            // "true" or "false" (any case) and throws otherwise, which would stop LoadFromConfigs
            // before Init runs.
            enabled = true;
            if (!string.IsNullOrEmpty(result.environmentState.kontagentEnabled))
            {
                enabled = bool.Parse(result.environmentState.kontagentEnabled);
            }

            if (enabled)
			{
				Init();
			}
		}

        public string GetIds()
        {
            string text = string.Empty;
            if (enabled)
            {
                text += "\nKONTAGENT KEY: " + kontagentId + "\n";
                text += "KONTAGENT SENDER: " + Zenmetor.Kontagent.Kontagent.GetUserID() + "\n";
            }
            return text;
        }
		
		public void Init()
		{
			// The flag makes repeated calls, from LoadFromConfigs or elsewhere, start the session
			// at most once.
			if(!_initialized)
			{
				_initialized = true;
                AStats.Kontagent.StartSession();
			}
		}

		public void TrackRevenue (int level, int priceInUSCents, string productId, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame,
		                          System.Collections.Generic.Dictionary<string,string> userData)
		{
            AStats.Kontagent.RevenueTracking(priceInUSCents);
        }

		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level)
		{
			LogEvent( st1, st2, st3, name, value, level, null );
		}

		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level,
		                     System.Collections.Generic.Dictionary<string,string> data)
		{
			try
			{
                Zenmetor.Plugins.AStats.Kontagent.LogEvent(name, new KontagentEvent().V(value).L(level).St1(st1).St2(st2).St3(st3).AddData(data));
			}
			catch(System.Exception ex)
			{
				UnityEngine.Debug.LogError("DDD: KontagentSender.LogEvent -> " + ex);
			}
		}
	}
}
