/*
 * Server command that buys a region unlock by item id and currency details and passes the decoded
 * result string to OnResponse. Its Directive flow allows ForceSucceed, which then goes through
 * HandleDefaultResponse.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using Zenmetor.ContractKiller3.Game;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyRegionUnlock : Cmd
	{
		public Action<Cmd_buyRegionUnlock.Response> OnResponse;

		public Cmd_buyRegionUnlock (Cmd_buyRegionUnlock.Request.Parameters args)
		{
			BuildRequest (new Cmd_buyRegionUnlock.Request () { parameters = args });
		}

		protected override CmdFlow GetFlow ()
		{
			return CmdFlow.Directive;
		}

		protected override object BuildResponse (string response)
		{
			return JSONCodec.Decode<Cmd_buyRegionUnlock.Response> (response);
		}

		protected override void HandleResponse ()
		{
			if (OnResponse != null)
				OnResponse ((Cmd_buyRegionUnlock.Response)response);
		}

		/// <summary>
		/// Gives listeners the same outcome as a server reply of "OK". The default response is
		/// built and filled in two steps, and the whole step is skipped when OnResponse is null.
		/// </summary>
		protected override void HandleDefaultResponse ()
		{
			if (OnResponse != null)
			{
				var defaultResponse = new Cmd_buyRegionUnlock.Response();
				defaultResponse.result = "OK";
				OnResponse(defaultResponse);
			}
		}

		public class Request : CmdRequest
		{
			public String command = "buyRegionUnlock";

			public Cmd_buyRegionUnlock.Request.Parameters parameters;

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
