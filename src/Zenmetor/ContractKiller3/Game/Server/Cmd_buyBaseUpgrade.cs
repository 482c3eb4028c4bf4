/*
 * Server command that buys a base upgrade by item id with currency details and passes the decoded
 * response, which carries a server time, to OnResponse. It uses the Exchange flow and has no
 * HandleDefaultResponse override, so calling ForceSucceed on it throws.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyBaseUpgrade : Cmd
	{
		public Action<Cmd_buyBaseUpgrade.Response> OnResponse;

		public Cmd_buyBaseUpgrade(Cmd_buyBaseUpgrade.Request.Parameters args)
		{
			BuildRequest(new Cmd_buyBaseUpgrade.Request() { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}

		protected override Object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_buyBaseUpgrade.Response>(response);
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Cmd_buyBaseUpgrade.Response)response);
		}

		public class Request : CmdRequest
		{
			public String command = "buyBaseUpgrade";

			public Cmd_buyBaseUpgrade.Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				public String itemId;
				public CountableItem.Type currencyType;
				public int currencyAmount;
				public bool withConversion;
			}
		}

		/// <summary>
		/// Only a server time is decoded from the reply; there is no result string here.
		/// </summary>
		public class Response
		{

			public DateTime serverTime;
		}

	}
}
