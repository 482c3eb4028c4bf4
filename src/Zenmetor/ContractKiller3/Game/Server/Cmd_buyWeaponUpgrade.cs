/*
 * Server command that buys a weapon upgrade with the given currency details and passes the decoded
 * response to OnResponse. It uses the Exchange flow and does not override HandleDefaultResponse,
 * so ForceSucceed throws for it.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyWeaponUpgrade : Cmd
	{
		public Action<Cmd_buyWeaponUpgrade.Response> OnResponse;

		public Cmd_buyWeaponUpgrade(Cmd_buyWeaponUpgrade.Request.Parameters args)
		{
			BuildRequest(new Cmd_buyWeaponUpgrade.Request() { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}

		protected override Object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_buyWeaponUpgrade.Response>(response);
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Cmd_buyWeaponUpgrade.Response)response);
		}

		public class Request : CmdRequest
		{
			public String command = "buyWeaponUpgrade";

			public Cmd_buyWeaponUpgrade.Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				public String itemId;
				public CountableItem.Type currencyType;
				public int currencyAmount;
				public bool withConversion;
			}
		}

		/// <summary>
		/// The reply is decoded into a single server time field; no result string is read.
		/// </summary>
		public class Response
		{
			public DateTime serverTime;
		}

	}
}
