/*
 * Server command that buys a weapon by item id with currency type, amount and conversion flag, and
 * reports the decoded result string to OnResponse. As a Directive command it can also be completed
 * through ForceSucceed.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyWeapon : Cmd
	{
		public Action<Cmd_buyWeapon.Response> OnResponse;

		public Cmd_buyWeapon(Cmd_buyWeapon.Request.Parameters args)
		{
			BuildRequest(new Cmd_buyWeapon.Request() { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}

		protected override Object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_buyWeapon.Response>(response);
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Cmd_buyWeapon.Response)response);
		}

		/// <summary>
		/// Default reply for ForceSucceed: a locally made response with result "OK", sent only if a
		/// listener is attached.
		/// </summary>
		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null)
				OnResponse(new Cmd_buyWeapon.Response() { result = "OK" });
		}

		public class Request : CmdRequest
		{
			public String command = "buyWeapon";

			public Cmd_buyWeapon.Request.Parameters parameters;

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
