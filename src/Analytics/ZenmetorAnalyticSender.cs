/*
 * Sends analytics events and in-app purchases to an AnalyticsClient and starts a geolocation
 * Locator. LoadFromConfigs copies each non-empty field of the environment result over its default,
 * then sets enabled and, when enabled, calls Init. Init builds the client once from the values
 * present at that moment, so later changes to these fields do not reach the client. The appName,
 * streamName and env properties return the PROD variants. TrackRevenue and LogEvent do nothing
 * while enabled is false, and both pass their extra data through ConvertData.
 */
using Zenmetor.ZenmetorAnalytic;
using System.Collections.Generic;
using System;
using System.Linq;
using Zenmetor;
using Zenmetor.Geolocation;
using Services;

namespace Analytics
{
    public class ZenmetorAnalyticSender : IAnalyticSender
    {
        /// <summary>
        /// Created only by Init, so it stays null until Init has run.
        /// </summary>
        private AnalyticsClient _analytic;
        private bool _initialized;

        public AnalyticsClient.AWSRegion region = AnalyticsClient.AWSRegion.USEast1;
        
        public string accountId = "YOUR_AWS_ACCOUNT_ID";
        public string identityPoolId = "YOUR_IDENTITY_POOL_ID";
        public string unauthRoleArn = "YOUR_UNAUTH_ROLE_ARN";
        public string authRoleArn = "YOUR_AUTH_ROLE_ARN";

        private string appNameQA = "ContractKiller3_IOS_QA";
        private string appNamePROD = "ContractKiller3_IOS_PROD";
        public string streamNameQA = "zenmetor_mobile_kinesis_qa";
        public string streamNamePROD = "zenmetor_mobile_kinesis_prod";
        public string envQA = "QA";
        public string envPROD = "PROD";
        
        public string geolocationURL = "http://geolocation.example:8025/geoservice/v1/getlocation";
        
        public string appName
        {
        	get { return appNamePROD; }
        }
        
		public string streamName
		{
			get { return streamNamePROD; }
		}
		
		public string env
		{
			get { return envPROD; }
		}

        public bool enabled { get; set; }

        public void LoadFromConfigs(DCPGetEnvironment.Result result)
        {
            if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticRegion))
            {
                // Enum.Parse with this overload matches names case-sensitively and throws
                // ArgumentException for an unknown name. That throw aborts the rest of
                // LoadFromConfigs, so later fields keep their defaults and Init is not called.
                region = (AnalyticsClient.AWSRegion)Enum.Parse(typeof(AnalyticsClient.AWSRegion), result.environmentState.zenmetorAnalyticRegion);
            }
			
            if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAccountId))
            {
                accountId = result.environmentState.zenmetorAnalyticAccountId;
            }

            if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticIdentityPoolId))
            {
                identityPoolId = result.environmentState.zenmetorAnalyticIdentityPoolId;
            }
            
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticUnauthRoleArn))
            {
                unauthRoleArn = result.environmentState.zenmetorAnalyticUnauthRoleArn;
            }
            
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAuthRoleArn))
            {
                authRoleArn = result.environmentState.zenmetorAnalyticAuthRoleArn;
            }
            
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticStreamNameQA))
            {
                streamNameQA = result.environmentState.zenmetorAnalyticStreamNameQA;
            }

			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticStreamNamePROD))
            {
                streamNamePROD = result.environmentState.zenmetorAnalyticStreamNamePROD;
            }

			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAppNameQA))
            {
                appNameQA = result.environmentState.zenmetorAnalyticAppNameQA;
            }

			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticAppNamePROD))
            {
                appNamePROD = result.environmentState.zenmetorAnalyticAppNamePROD;
            }
            
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticEnvQA))
            {
                envQA = result.environmentState.zenmetorAnalyticEnvQA;
            }

			if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticEnvPROD))
            {
                envPROD = result.environmentState.zenmetorAnalyticEnvPROD;
            }
            
			if (!string.IsNullOrEmpty(result.environmentState.zenmetorGeolocationURL))
            {
                geolocationURL = result.environmentState.zenmetorGeolocationURL;
            }
            
          	// As with Kontagent, a missing value means enabled, and Boolean.Parse throws on
          	// anything but "true" or "false".
          	enabled = true;
            if (!string.IsNullOrEmpty(result.environmentState.zenmetorAnalyticEnabled))
            {
              	enabled = Boolean.Parse(result.environmentState.zenmetorAnalyticEnabled);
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
                text += "\nZENMETOR ANALYTIC REGION: " + region.ToString() + "\n";
                text += "ZENMETOR ANALYTIC ACCOUNT ID: " + accountId + "\n";
                text += "ZENMETOR ANALYTIC IDENTITY POOL ID: " + identityPoolId + "\n";
                text += "ZENMETOR ANALYTIC UNAUTH ROLE ARN: " + unauthRoleArn + "\n";
                text += "ZENMETOR ANALYTIC AUTH ROLE ARN: " + authRoleArn + "\n";
                text += "ZENMETOR ANALYTIC STREAM NAME: " + streamName + "\n";
                text += "ZENMETOR ANALYTIC APP NAME: " + appName + "\n";
                text += "ZENMETOR ANALYTIC ENV: " + env + "\n";
                text += "ZENMETOR ANALYTIC GEOLOCATION URL: " + geolocationURL + "\n";
                // Reads _analytic, so Init must have run whenever enabled is true.
                text += "ZENMETOR ANALYTIC SENDER: " + _analytic.GetUserID() + "\n";
            }
            return text;
        }
        
        public void Init()
        {
            // The flag gives a single client and a single Locator. A second call does nothing,
            // even if the settings have changed since.
            if (!_initialized)
            {
                _initialized = true;

                _analytic = new AnalyticsClient(region, accountId, identityPoolId, unauthRoleArn, authRoleArn, this.streamName, this.appName, this.env);
                Locator locator = new Locator(this.geolocationURL);
                locator.Start();
            }
        }

		public void TrackRevenue (int level, int priceInUSCents, string productId, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame,
		                          Dictionary<string,string> userData)
		{
			if(enabled)
			{
				// userData may be null; ConvertData then supplies a dictionary holding only
				// ab_group.
				_analytic.LogIAP(priceInUSCents, productId, missionId, missionType, tier, HCBalance, SCBalance, secondsInGame, ConvertData(userData));
			}
		}

		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level)
		{
			LogEvent( st1, st2, st3, name, value, level, null );
		}

		public void LogEvent(string st1, string st2, string st3, string name, int? value, int? level,
		                     Dictionary<string,string> data)
		{
			if(enabled)
			{
				// A missing level or value is sent as 0. The client takes level before value, the
				// reverse of this method's parameter order.
				_analytic.LogEvent(name, st1, st2, st3, level.HasValue?level.Value:0, value.HasValue?value.Value:0, ConvertData(data));
			}
		}

		/// <summary>
		/// Returns a new object-valued copy of data that always holds an "ab_group" entry. When a
		/// non-null data lacks that key, the entry is added to the caller's own dictionary before
		/// copying, so the caller sees it afterwards. An existing "ab_group" entry is kept as
		/// given. Null values become the string "null": {"mission": null} yields {"mission":
		/// "null", "ab_group": Env.ab_group}.
		/// </summary>
		private Dictionary<string, object> ConvertData(Dictionary<string, string> data)
		{
			if(data == null)
			{
				data = new Dictionary<string, string>();
			}

			if(!data.ContainsKey("ab_group"))
			{
				data.Add("ab_group", Env.ab_group);
			}

			// Casting the non-null branch to object gives the conditional the type object, so
			// ToDictionary produces Dictionary<string, object>.
			return data.ToDictionary(k=>k.Key, v=>(v.Value == null ? "null" : v.Value as object));
		}
    }
}
