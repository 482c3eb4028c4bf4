/*
 * Sends an opponent id and a float duration, then passes the reply to an optional callback.
 * GetFlow selects the Directive flow, and the class supplies a localized status message. Unlike
 * the other Directive commands in this set, it has no HandleDefaultResponse override. Because of
 * that, a listener is called only with a decoded Response.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_lockOpponent : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "lockOpponent";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Passed as given; this class does not check it for null or empty.
                /// </summary>
                public string id;
                /// <summary>
                /// This class does not convert, bound or check this value.
                /// </summary>
                public float duration;
            }
        }

        public class Response
        {
            public string result;
        }

        public Action<Response> OnResponse;

        public Cmd_lockOpponent(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }

        public override string GetStatusMessage()
        {
            return Strings.GetParticularString("Message when game is locking active opponent to prevent multiple attacking.", "LID_LOCKING");
        }

        protected override Object BuildResponse(string response)
        {
            return Zenmetor.JSON.JSONCodec.Decode<Response>(response);
        }

        protected override void HandleResponse()
        {
            // The cast relies on response being the object that BuildResponse returned.
            if (OnResponse != null)
                OnResponse((Response)response);
        }
    }
}
