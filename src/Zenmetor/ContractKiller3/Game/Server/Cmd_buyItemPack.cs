/*
 * Server command that buys an item pack by item id, currency type, amount and conversion flag, and
 * hands the decoded result string to OnResponse. Being a Directive command, it can also be
 * completed locally by ForceSucceed.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyItemPack : Cmd
	{
		
		public Action<Cmd_buyItemPack.Response> OnResponse;

		public Cmd_buyItemPack(Cmd_buyItemPack.Request.Parameters args)
		{
			BuildRequest(new Cmd_buyItemPack.Request() { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}

		protected override Object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_buyItemPack.Response>(response);
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Cmd_buyItemPack.Response)response);
		}

		/// <summary>
		/// Builds the default reply for ForceSucceed, a response with result "OK"; it is skipped
		/// when nothing listens.
		/// </summary>
		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null)
				OnResponse(new Cmd_buyItemPack.Response() { result = "OK" });
		}

		public class Request : CmdRequest
		{
			public String command = "buyItemPack";

			public Cmd_buyItemPack.Request.Parameters parameters;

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
