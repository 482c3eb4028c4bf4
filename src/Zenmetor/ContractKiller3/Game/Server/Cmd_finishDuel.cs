/*
 * Reports a MissionResult for a duel and receives a reward, a list of dropped store item ids, a
 * mail id and the server time. GetFlow selects the Exchange flow, and the class opts out of
 * play-state synchronization. HandleResponse forwards the decoded Response to the optional
 * callback. No default-response override exists, so listeners only ever see decoded replies.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_finishDuel : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "finishDuel";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
                public MissionResult result;
                /// <summary>
                /// The spelling of this field name is kept as it is; renaming it could change what
                /// is sent.
                /// </summary>
                public bool isOfferVideoAvailaible;
            }
        }

        public class Response
        {
            public RewardData reward;
            /// <summary>
            /// May decode as null or as empty when the reply has no items, so listeners should
            /// handle both.
            /// </summary>
            public List<string> dropped_store_items;
            public String mailId;
            public DateTime serverTime;
        }

        public Action<Response> OnResponse;

        public Cmd_finishDuel(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }

        protected override Boolean IsPlayStateSynchronizationRequired()
        {
            return false;
        }

        protected override Object BuildResponse(string response)
        {
            return Zenmetor.JSON.JSONCodec.Decode<Response>(response);
        }

        protected override void HandleResponse()
        {
            // The cast relies on response holding the object that BuildResponse returned.
            if (OnResponse != null)
                OnResponse((Response) response);
        }
    }
}
