/*
 * Server command that sends a buyAndOpenMysteryBox request with an item id and payment details and
 * passes the decoded list of dropped item ids to OnResponse. Its Question flow makes ForceSucceed
 * throw, so a result can only come from the server.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	
		public class Cmd_buyAndOpenMysteryBox : Cmd
		{
			/// <summary>
			/// Called from HandleResponse only on a successful reply; failures go to the base
			/// HandleError, which this class leaves empty.
			/// </summary>
			public Action<Cmd_buyAndOpenMysteryBox.Response> OnResponse;

			public Cmd_buyAndOpenMysteryBox(Cmd_buyAndOpenMysteryBox.Request.Parameters args)
			{
				BuildRequest(new Cmd_buyAndOpenMysteryBox.Request() { parameters = args });
			}

			protected override CmdFlow GetFlow()
			{
				return CmdFlow.Question;
			}

			protected override Object BuildResponse(string response)
			{
				return JSONCodec.Decode<Cmd_buyAndOpenMysteryBox.Response>(response);
			}

			protected override void HandleResponse()
			{
				if (OnResponse != null)
					OnResponse((Cmd_buyAndOpenMysteryBox.Response)response);
			}

			public class Request : CmdRequest
			{
				public String command = "buyAndOpenMysteryBox";

				public Cmd_buyAndOpenMysteryBox.Request.Parameters parameters;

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

				public List<String> droppedItems;
			}

		}
	}
