/*
 * Sends a request without parameters and reports the outcome through an optional callback. The
 * constructor builds the Request. BuildResponse decodes the reply text, and HandleResponse
 * forwards the result. HandleDefaultResponse forwards a Response with result "OK", so a listener
 * sees the same type on both paths. GetFlow returns Directive.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_consumeLostDronesRebate : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "consumeLostDronesRebate";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
            }
        }

        public class Response
        {
            public string result;
        }

        /// <summary>
        /// May be null, and then the outcome is not passed to anyone.
        /// </summary>
        public Action<Response> OnResponse;

        public Cmd_consumeLostDronesRebate(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Directive;
        }

        protected override Object BuildResponse(string response)
        {
            return Zenmetor.JSON.JSONCodec.Decode<Response>(response);
        }

        protected override void HandleResponse()
        {
            // The cast expects response to be the Response that BuildResponse produced.
            if (OnResponse != null)
                OnResponse((Response)response);
        }

        protected override void HandleDefaultResponse()
        {
            if (OnResponse != null)
                OnResponse(new Response() { result = "OK" });
        }
    }
}
