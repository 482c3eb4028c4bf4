/*
 * Server command that buys armor by item id with currency details and reports the decoded result
 * string to OnResponse. As a Directive command it can also be finished by ForceSucceed, which
 * calls HandleDefaultResponse.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyArmor : Cmd
	{
		public Action<Cmd_buyArmor.Response> OnResponse;

		public Cmd_buyArmor(Cmd_buyArmor.Request.Parameters args)
		{
			BuildRequest(new Cmd_buyArmor.Request() { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}

		protected override Object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_buyArmor.Response>(response);
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Cmd_buyArmor.Response)response);
		}

		/// <summary>
		/// Gives listeners a locally built result of "OK" with no server data behind it; nothing
		/// happens when OnResponse is null.
		/// </summary>
		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null)
				OnResponse(new Cmd_buyArmor.Response() { result = "OK" });
		}

		public class Request : CmdRequest
		{
			public String command = "buyArmor";

			public Cmd_buyArmor.Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				public String itemId;
				public CountableItem.Type currencyType;
				public int currencyAmount;
				public bool withConversion;
			}
		}

		public class Response
		{
			public string result;
		}

	}
}
