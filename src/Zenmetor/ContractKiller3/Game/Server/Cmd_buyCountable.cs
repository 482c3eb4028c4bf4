/*
 * Server command that buys a countable item with the given currency details and forwards the
 * decoded result string to OnResponse. Its Directive flow lets ForceSucceed finish it without a
 * server reply.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyCountable : Cmd
	{
		public Action<Cmd_buyCountable.Response> OnResponse;

		public Cmd_buyCountable(Cmd_buyCountable.Request.Parameters args)
		{
			BuildRequest(new Cmd_buyCountable.Request() { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}

		protected override Object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_buyCountable.Response>(response);
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Cmd_buyCountable.Response)response);
		}

		/// <summary>
		/// Forced completion path: OnResponse gets a new response with result "OK", and no payload
		/// is decoded.
		/// </summary>
		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null)
				OnResponse(new Cmd_buyCountable.Response() { result = "OK" });
		}

		public class Request : CmdRequest
		{
			public String command = "buyCountable";

			public Cmd_buyCountable.Request.Parameters parameters;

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
