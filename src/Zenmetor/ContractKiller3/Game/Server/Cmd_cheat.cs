/*
 * Server command that sends a Cheat object and reports the decoded result string to OnResponse. As
 * a Directive command it can be completed by ForceSucceed with a default "OK" result.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_cheat : Cmd
	{
		public Action<Cmd_cheat.Response> OnResponse;

		public Cmd_cheat(Cmd_cheat.Request.Parameters args)
		{
			BuildRequest(new Cmd_cheat.Request() { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}

		protected override Object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_cheat.Response>(response);
		}

		/// <summary>
		/// Returns the same value as the base, so the state comparison stays on for successful
		/// replies.
		/// </summary>
		protected override bool IsPlayStateSynchronizationRequired()
		{
			return true;
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Cmd_cheat.Response)response);
		}

		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null)
				OnResponse(new Cmd_cheat.Response() { result = "OK" });
		}

		public class Request : CmdRequest
		{
			public String command = "cheat";

			public Cmd_cheat.Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				public Cheat cheat;
			}
		}

		public class Response
		{
			public string result;
		}

	}
}
