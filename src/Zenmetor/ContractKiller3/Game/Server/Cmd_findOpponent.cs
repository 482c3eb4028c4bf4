/*
 * Asks for an opponent by id and receives that opponent's stats, the duel data and a locked flag.
 * GetFlow selects the Exchange flow. TimeOut does not use a fixed value; it reads the timeout for
 * OperationCode.RequestFindOpponent from Env.netflow on each call. The decoded Response is then
 * passed to the optional OnResponse callback.
 */
using System;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_findOpponent : Cmd
    {
        public class Request : CmdRequest
        {
            public string command = "findOpponent";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Sent as given; this class does not check it.
                /// </summary>
                public string opponentID;
                public bool withConversion;
            }
        }

        public class Response
        {
            public OpponentStats opponentStats;
            public DuelData duelData;
            /// <summary>
            /// A plain flag from the reply. It decodes next to the stats and duel data, so a
            /// listener should check it before using them.
            /// </summary>
            public bool locked;
        }

        public Action<Response> OnResponse;

        public Cmd_findOpponent(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Exchange;
        }

        protected override float TimeOut()
        {
            // The timeout comes from the netflow settings each time it is needed, so changing that
            // setting takes effect without any change to this class.
            return Env.netflow.GetOperationTimeout(OperationCode.RequestFindOpponent);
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
