/*
 * Reports a MissionResult for a mission and receives a win flag, a reward id, a list of dropped
 * store item ids and the server time. The parameters match those of Cmd_finishDuel, but the reply
 * differs: here it holds a boolean and a reward id string instead of a RewardData and a mail id.
 * GetFlow selects Exchange, and the class opts out of play-state synchronization.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_finishMission : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "finishMission";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
                public MissionResult result;
                /// <summary>
                /// The misspelled name is kept as it is so that the field stays the same as before.
                /// </summary>
                public bool isOfferVideoAvailaible;
            }
        }

        public class Response
        {
            public bool win;
            public string rewardId;
            /// <summary>
            /// The listener has to handle a null list as well as an empty one.
            /// </summary>
            public List<string> dropped_store_items;
            public DateTime serverTime;
        }

        public Action<Response> OnResponse;

        public Cmd_finishMission(Request.Parameters args)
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
            // The cast expects the Response decoded by BuildResponse.
            if (OnResponse != null)
                OnResponse((Response)response);
        }
    }
}
