/*
 * Server command that buys a base unit set, sending the item id with currency type, amount and a
 * conversion flag, then passes the decoded result string to OnResponse. Its Directive flow also
 * lets ForceSucceed complete it.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyBaseUnitSet : Cmd
	{
		public Action<Cmd_buyBaseUnitSet.Response> OnResponse;

		public Cmd_buyBaseUnitSet (Cmd_buyBaseUnitSet.Request.Parameters args)
		{
			BuildRequest (new Cmd_buyBaseUnitSet.Request () { parameters = args });
		}

		protected override CmdFlow GetFlow ()
		{
			return CmdFlow.Directive;
		}

		protected override object BuildResponse (string response)
		{
			return JSONCodec.Decode<Cmd_buyBaseUnitSet.Response> (response);
		}

		protected override void HandleResponse ()
		{
			if (OnResponse != null)
				OnResponse ((Cmd_buyBaseUnitSet.Response)response);
		}

		/// <summary>
		/// Used when ForceSucceed bypasses the server: listeners receive a fresh response whose
		/// result is "OK" instead of decoded data.
		/// </summary>
		protected override void HandleDefaultResponse ()
		{
			if (OnResponse != null)
				OnResponse (new Cmd_buyBaseUnitSet.Response () { result = "OK" });
		}

		public class Request : CmdRequest
		{
			public String command = "buyBaseUnitSet";

			public Cmd_buyBaseUnitSet.Request.Parameters parameters;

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
