/*
 * Sends a request that has only a command name and no parameters field. The reply text is ignored:
 * BuildResponse returns an empty Response. HandleResponse then calls the parameterless OnResponse
 * callback, if one is set.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_findWGOpponent : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "findWGOpponent";
        }

        public class Response
        {
        }

        /// <summary>
        /// A plain Action, because the empty Response has nothing to pass on.
        /// </summary>
        public Action OnResponse;

        public Cmd_findWGOpponent()
        {
            var request = new Request();
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }

        protected override Object BuildResponse(string response)
        {
            // The argument is never read, so whatever the reply contains is discarded.
            return new Response();
        }

        protected override void HandleResponse()
        {
            if (OnResponse != null)
                OnResponse();
        }
    }
}
