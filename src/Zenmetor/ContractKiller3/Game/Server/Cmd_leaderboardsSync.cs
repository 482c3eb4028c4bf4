/*
 * Requests the current leaderboard state: the time of the last sync, the list of active
 * leaderboards, the server time and one leaderboard name string. The request has no parameter
 * fields. GetFlow selects the Exchange flow, and HandleResponse forwards the decoded Response to
 * an optional callback. No default-response override is given.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_leaderboardsSync : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "leaderboardsSync";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
            }
        }

        public class Response
        {
            public DateTime lastLeaderboardSync;
            /// <summary>
            /// Can decode as null as well as empty; listeners should check before they iterate.
            /// </summary>
            public List<LeaderboardInfo> activeLeaderboards;
            public DateTime serverTime;
            /// <summary>
            /// A leaderboard name that the reply supplies as a string; this class does not read it.
            /// </summary>
            public string currentEventBracketLeaderboardNameForSend;
        }

        public Action<Response> OnResponse;

        public Cmd_leaderboardsSync(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }

        protected override Object BuildResponse(string response)
        {
            return Zenmetor.JSON.JSONCodec.Decode<Response>(response);
        }

        protected override void HandleResponse()
        {
            // The cast relies on response holding the Response from BuildResponse.
            if (OnResponse != null)
                OnResponse((Response)response);
        }
    }
}
