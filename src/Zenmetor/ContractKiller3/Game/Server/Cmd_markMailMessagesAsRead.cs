/*
 * Sends a list of mail ids and reports the outcome through an optional callback. The ids sit one
 * level down, inside a MailIdsContainer that the parameters hold, so the caller must fill in both
 * the container and its list. HandleResponse forwards the decoded Response. HandleDefaultResponse
 * forwards a Response with result "OK". GetFlow selects the Directive flow.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_markMailMessagesAsRead : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "markMailMessagesAsRead";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Can be null; this class does not check it before the request is built.
                /// </summary>
                public MailIdsContainer idContainer;
            }
        }

        public class MailIdsContainer
        {
            /// <summary>
            /// Массив id писем, для которых нужно отправить команду "markAsRead"
            /// </summary>
            public List<string> ids;
        }

        public class Response
        {
            public string result;
        }

        /// <summary>
        /// When this is null, both handlers return without calling anything.
        /// </summary>
        public Action<Response> OnResponse;

        public Cmd_markMailMessagesAsRead(Request.Parameters args)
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
            // The cast expects response to hold the decoded Response.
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
