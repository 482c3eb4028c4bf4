/*
 * Sends a request without parameters and decodes a reply that holds two integer result values and
 * the time of the last collection. GetFlow selects the Question flow. HandleResponse forwards the
 * decoded Response to the optional OnResponse callback. There is no default-response override, so
 * this class never passes a built-in reply to listeners.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_collectSupply : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "collectSupply";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
            }
        }

        public class Response
        {
            public int vaultResultValue;
            public int supplyResultValue;
            /// <summary>
            /// Holds the time of the most recent collection, as decoded from the reply.
            /// </summary>
            public DateTime lastTimeOfCollectSupply;
        }

        public Action<Response> OnResponse;

        public Cmd_collectSupply(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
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
            // The cast expects response to hold the object from BuildResponse; any other type
            // throws InvalidCastException.
            if (OnResponse != null)
                OnResponse((Response)response);
        }
    }
}
