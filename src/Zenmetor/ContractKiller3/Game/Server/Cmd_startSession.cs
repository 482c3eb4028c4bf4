/*
 * Command that opens a session with an empty-parameter "startSession" request and returns the
 * player's GameState along with session metadata. It reports CmdFlow.Question and supplies a
 * localized loading-profile status message. It returns false from
 * IsPlayStateSynchronizationRequired. The reply is JSON-decoded into Response and handed to
 * OnResponse. It has no HandleDefaultResponse override, so only a real decoded reply carries data.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_startSession : Cmd
    {
		public class Request : CmdRequest
		{
			public string command = "startSession";
			public Request.Parameters parameters;
			
			/// <summary>
			/// Empty. The request has meaning only through its command name.
			/// </summary>
			public class Parameters : Cmd.Parameters
			{}
		}
		
		public class Response
		{
			public GameState data;
			
			public DateTime serverTime;
			public string buildTag;
			public DateTime lastLeaderboardSync;
			/// <summary>
			/// Each entry carries its own start and end times. The list is decoded exactly as the
			/// server sends it.
			/// </summary>
			public List<LeaderboardInfo> activeLeaderboards;
		};
		
		/**
	 * Callback for Response
	 */
		public Action<Response> OnResponse;
		
		public Cmd_startSession(Request.Parameters args)
		{
			BuildRequest(new Request { parameters = args });
		}
		
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}
		
		public override string GetStatusMessage()
		{
			return Strings.GetParticularString("Message when game is loading player data from server", "LID_LOADING_PROFILE");
		}
		
		/// <summary>
		/// Opts this command out of the play-state synchronization check that the base Cmd
		/// consults.
		/// </summary>
		protected override bool IsPlayStateSynchronizationRequired()
		{
			return false;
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
    };
}
