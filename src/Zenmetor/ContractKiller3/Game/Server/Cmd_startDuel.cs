/*
 * Command that sends a "startDuel" request and hands the JSON-decoded Response to OnResponse. The
 * request carries the opponent id, a mail id and an allIn flag. Unlike setGameSettings or
 * startMission, it does not override HandleDefaultResponse, so that path takes whatever the base
 * Cmd does.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{

	/**
	 * Calls when new Duel started
	 */
	public class Cmd_startDuel : Cmd
	{
		public class Request : CmdRequest
		{
			public string command = "startDuel";
			public Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				public string opponentID;
				public string revengedMailID;
				public bool allIn;
			}
		}

		public class Response
		{
			public string result;
		}

		public Action<Response> OnResponse;

		/// <summary>
		/// The args fields are copied into the request unchanged. Null ids are not rejected here.
		/// </summary>
		public Cmd_startDuel(Request.Parameters args)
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
				OnResponse((Response) response);
		}
	};
}
