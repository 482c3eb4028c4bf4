/*
 * Requests a single string, busLink, and passes it to an optional callback. Unlike the other
 * commands, its constructor takes no arguments. The Request therefore creates its own empty
 * Parameters instance. GetFlow selects the Question flow, the class opts out of play-state
 * synchronization, and it supplies a localized status message. No default-response override is
 * defined.
 */
using System;
using System.Linq;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_debugGetCgsDetails : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "debugGetCGSDetails";
            /// <summary>
            /// Initialized here because the constructor never sets parameters; without this line
            /// the field would stay null.
            /// </summary>
            public Parameters parameters = new Parameters();

            public class Parameters : Cmd.Parameters
            {
            }
        }

        public class Response
        {
            /// <summary>
            /// Link from business service with all paramerters
            /// </summary>
            public string busLink;
        }

        public Action<Response> OnResponse;

        public Cmd_debugGetCgsDetails()
        {
            var request = new Request();
            // The request is used exactly as built, with the empty parameters it created for
            // itself.
            BuildRequest(request);
        }

        protected override bool IsPlayStateSynchronizationRequired()
        {
            // Returns false, unlike the commands here that return true for play-state
            // synchronization.
            return false;
        }

        public override string GetStatusMessage()
        {
            return Strings.GetParticularString("Message when game is trying to get current CMRS.", "LID_ACQUIRING_CMRS_INFO");
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }

        protected override Object BuildResponse(string response)
        {
            return Zenmetor.JSON.JSONCodec.Decode<Response>(response);
        }

        protected override void HandleResponse()
        {
            if (OnResponse != null)
                OnResponse((Response)response);
        }
    }
}
