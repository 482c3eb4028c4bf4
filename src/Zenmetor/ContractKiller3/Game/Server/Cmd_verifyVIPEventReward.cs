/*
 * Command that sends a list of reward ids as "verifyVIPEventRewards" with CmdFlow.Question. It
 * gives the JSON-decoded Response, holding verifiedRewardIds, to OnResponse. The class has no
 * HandleDefaultResponse override.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.JSON;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_verifyVIPEventReward : Cmd
    {
		public class Request : CmdRequest
		{
			public string command = "verifyVIPEventRewards";
			public Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				public List<string> rewardIds;
			}
		}

		public class Response
		{
			/// <summary>
			/// Decoded from the reply as sent. Nothing here checks that it is a subset of the
			/// requested rewardIds.
			/// </summary>
			public List<string> verifiedRewardIds;
		}

		public Action<Response> OnResponse;

		public Cmd_verifyVIPEventReward(Request.Parameters args)
		{
			BuildRequest(new Request { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}

		protected override object BuildResponse(string response)
		{
			object callResult = Zenmetor.JSON.JSONCodec.Decode<Response>(response);
			return callResult;
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Response)response);
		}
	}
}
