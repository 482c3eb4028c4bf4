/*
 * Loads the player's GameState from the server together with the server time, the last leaderboard
 * sync time and the active leaderboards. The request has no parameter fields. GetFlow selects the
 * Question flow, the class opts out of play-state synchronization, and it shows a localized status
 * message while the request runs. HandleResponse forwards the decoded Response to the optional
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_load : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "load";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
            }
        }

        public class Response
        {
            /// <summary>
            /// Holds the full game state decoded from the reply; the class does not check it for
            /// null.
            /// </summary>
            public GameState data;
            public DateTime serverTime;
            public DateTime lastLeaderboardSync;
            /// <summary>
            /// The same leaderboard data that Cmd_leaderboardsSync returns, delivered here together
            /// with the game state.
            /// </summary>
            public List<LeaderboardInfo> activeLeaderboards;
        }

        public Action<Response> OnResponse;

        public Cmd_load(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }

        public override string GetStatusMessage()
        {
            return Strings.GetParticularString("Message when game is loading player data from server", "LID_LOADING_PROFILE");
        }

        protected override Boolean IsPlayStateSynchronizationRequired()
        {
            // Returns false, like the other commands here that load or finish state rather than
            // change it.
            return false;
        }

        protected override Object BuildResponse(string response)
        {
            return Zenmetor.JSON.JSONCodec.Decode<Response>(response);
        }

        protected override void HandleResponse()
        {
            // The cast expects response to be the Response decoded by BuildResponse.
            if (OnResponse != null)
                OnResponse((Response)response);
        }
	}
}
