/*
 * Command that asks the server to unequip a drone identified by itemId and gives the reply to
 * OnResponse. That reply is either the JSON-decoded Response or, on the default path, a locally
 * made Response with result "OK". The flow is CmdFlow.Directive, and construction builds the
 * request right away.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_unequipDrone : Cmd
	{
		public class Request : CmdRequest
		{
			public string command = "unequipDrone";
			public Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// Sent as given. Whether the item is actually equipped is not checked here.
				/// </summary>
				public string itemId;
			}
		}
					
		public class Response
		{
			public string result;
		}

		public Action<Response> OnResponse;

		public Cmd_unequipDrone(Request.Parameters args)
		{
			BuildRequest(new Request { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
					
		protected override object BuildResponse(string response)
		{
			object callResult = Zenmetor.JSON.JSONCodec.Decode<Response>(response);
			return callResult;
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Response)response);
		}
					
		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null)
				OnResponse(new Response { result = "OK" });
		}
    };
}
