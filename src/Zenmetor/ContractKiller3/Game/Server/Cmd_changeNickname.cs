/*
 * Server command that asks the server to change the player's nickname and passes OnResponse a
 * decoded result code plus any suggested names. It uses the Question flow, so ForceSucceed throws
 * for it.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_changeNickname : Cmd
	{

		public Action<Cmd_changeNickname.Response> OnResponse;

		public Cmd_changeNickname(Cmd_changeNickname.Request.Parameters args)
		{
			BuildRequest(new Cmd_changeNickname.Request() { parameters = args });
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}
		/// <summary>
		/// Turns off the state comparison for successful replies only; the failure branch of the
		/// base Update does not consult this flag, so a CGS_FAILURE reply can still trigger the
		/// check.
		/// </summary>
		protected override bool IsPlayStateSynchronizationRequired()
		{
			return false;
		}

		protected override Object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_changeNickname.Response>(response);
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null)
				OnResponse((Cmd_changeNickname.Response)response);
		}

		protected override void HandleDefaultResponse()
		{	
			if (OnResponse != null)
				OnResponse(new Cmd_changeNickname.Response { result = Cmd_changeNickname.Response.Code.OK } );
		}

		public class Request : CmdRequest
		{
			public String command = "changeNickname";

			public Cmd_changeNickname.Request.Parameters parameters;

			public class Parameters : Cmd.Parameters
			{
				public String nickname;
			}
		}

		public class Response
		{
			/// <summary>
			/// OK is the first member and so the default value of result when the reply's JSON
			/// omits it.
			/// </summary>
			public enum Code
			{
				OK,
				PLAYER_ALREADY_EXISTS,
				INVALID_NICKNAME,
			}
			public Code result;
			
			public string[] suggestedNames;
		}

	}
}
