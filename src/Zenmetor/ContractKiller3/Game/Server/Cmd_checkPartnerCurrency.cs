/*
 * Asks the server for its current time and returns that serverTime through an optional callback.
 * The class follows the same steps as the commands beside it: build, decode, then dispatch. In
 * addition, it implements IUniqueCommand through two settable properties and gives a localized
 * status message. It has no HandleDefaultResponse override, so a listener is called only with a
 * decoded reply.
 */
using System;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class Cmd_checkPartnerCurrency : Cmd, IUniqueCommand
    {
        public class Request : CmdRequest
        {
            public string command = "checkPartnerCurrency";
            public Parameters parameters;

            public class Parameters : Cmd.Parameters
            {
            }
        }

        public class Response
        {
            public DateTime serverTime;
        }

        public Action<Response> OnResponse;

        /// <summary>
        /// An auto-property that stays null until a caller sets it; nothing in this class reads or
        /// writes it.
        /// </summary>
        public object UniquenessDomain { get; set; }

        /// <summary>
        /// Defaults to false; this class never changes it.
        /// </summary>
        public bool IsTimeCritical { get; set; }

        public Cmd_checkPartnerCurrency(Request.Parameters args)
        {
            var request = new Request();
            request.parameters = args;
            BuildRequest(request);
        }

        protected override CmdFlow GetFlow()
        {
            // Question flow, unlike the Directive commands next to it that also supply an "OK"
            // default response.
            return CmdFlow.Question;
        }

        public override string GetStatusMessage()
        {
            return Strings.GetParticularString("Message when game request an actual time on server and check currency from partners (often on app resume)", "LID_ACCESSING_GAME_SERVER");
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
