/*
 * Requests a list of opponents and hands it to an optional callback. Each entry pairs a PlayerInfo
 * with a victory point total. The constructor builds the Request from parameters that have no
 * fields. HandleResponse passes on the decoded list. HandleDefaultResponse passes on an empty list
 * instead, so a listener receives the same Response shape in both cases.
 */
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_cheatFindOpponents : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "cheatFindOpponents";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
            }
        }

        /// <summary>
        /// One list entry: an opponent's player data together with its victoryPoints integer.
        /// </summary>
        public class OpponentInfoWrapper
        {
            public PlayerInfo playerInfo;
            public int victoryPoints;
        }

        public class Response
        {
            /// <summary>
            /// This can be null when it comes from decoding, depending on the reply, but the
            /// default path in this class always fills it with an empty list.
            /// </summary>
            public List<OpponentInfoWrapper> opponents;
        }

        public System.Action<Response> OnResponse;

        public Cmd_cheatFindOpponents(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }

        protected override object BuildResponse(string response)
        {
            return Zenmetor.JSON.JSONCodec.Decode<Response>(response);
        }

        protected override bool IsPlayStateSynchronizationRequired()
        {
            return true;
        }

        protected override void HandleResponse()
        {
            if (OnResponse != null)
                OnResponse((Response) response);
        }

        protected override void HandleDefaultResponse()
        {
            // An empty list instead of null lets listeners iterate over opponents without checking
            // for null first.
            if (OnResponse != null)
                OnResponse(new Response() { opponents = new List<OpponentInfoWrapper>() });
        }
    }
}
