/*
 * Base for client-to-server game commands. A subclass constructor calls BuildRequest to stamp a
 * sequential id on its request. Send (or ReSend) hands the JSON-encoded request to Env.telbeto,
 * and Update must then be polled until the message completes. On success Update decodes the
 * payload through BuildResponse and calls HandleSucceed and HandleResponse; on failure it marks
 * the command Failed and calls HandleError. With SauronsEye on, a play-state snapshot taken at
 * build time is compared against a freshly loaded server state before the result is accepted.
 * ForceSucceed lets Directive commands skip the server reply and use HandleDefaultResponse
 * instead.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using UnityEngine;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public abstract class Cmd
	{
		public class Parameters
		{
			public string version;

			public Parameters()
			{
				version = Env.version;
			}
		}
		
		/// <summary>
		/// Shared by every Cmd instance: each BuildRequest takes the current value and then
		/// increments it, so ids run 0, 1, 2 in build order.
		/// </summary>
		static int globalMsgIndex = 0;

		public CmdState state;
		
		protected CmdRequest request;
		/// <summary>
		/// Holds the raw payload once the message completes; on success it is replaced by the
		/// decoded object from BuildResponse, and on failure it keeps the raw payload.
		/// </summary>
		protected object response;
		protected string responseJSONed;

		public DateTime queuedTime;
		public DateTime succeededTime;

		public CustomGameServerMessageMessage telbetoCGSMessage;

		/// <summary>
		/// Nested load command used for the SauronsEye state comparison; while it is set, Update
		/// either drives it or does nothing else for this command.
		/// </summary>
		Cmd_load cmdSync;
		/// <summary>
		/// Cloned in BuildRequest, so it reflects the state before this command was sent; it stays
		/// null when SauronsEye is off or play state wasn't loaded, which skips the comparison.
		/// </summary>
		GameState clientStateSnapshot;
		bool failedSauronsCheck;
		/// <summary>
		/// Set once the comparison passes, so the next Update accepts the stored result instead of
		/// starting another check.
		/// </summary>
		bool playStatesSyncChecked;

		public CmdFlow flow
		{
			get { return GetFlow(); }
		}

		protected abstract CmdFlow GetFlow();

		protected abstract object BuildResponse(string response);

		/// <summary>
		/// Server-clock time of the last Send or ReSend, or null when no valid server time was
		/// available; it is consumed and cleared on success.
		/// </summary>
		DateTime? requestSendingTime;

		protected Cmd()
		{
		}

		protected virtual bool IsPlayStateSynchronizationRequired()
		{
			return true;
		}

		protected void BuildRequest(CmdRequest request)
		{
			this.request = request;
			this.request.id = globalMsgIndex++;

			if (Env.props.SauronsEye && Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				clientStateSnapshot = Env.play.CloneState();
			}
		}

		/// <summary>
		/// Defaults to 0; the value is passed straight to SendCGSMessage as its timeout argument.
		/// </summary>
		protected virtual float TimeOut()
		{
			return 0;
		}

		public void Send()
		{
			state = CmdState.SentAndWaitingForResponse;

			LoggerSingleton<GlobalLogger>.Info("CGS CMD SEND | Command: " + this.GetType().Name + " | Request : " + GetRequestJSONed());

			telbetoCGSMessage = Env.telbeto.SendCGSMessage(GetRequestJSONed(), TimeOut());

			// Reset before the clock is read, so a time left over from an earlier send never
			// reaches SetLastRequestTime.
			requestSendingTime = null;
			if (Env.serverTime.HasValidServerTime)
			{
				requestSendingTime = Env.serverTime.UtcNow;
			}
		}

		public void ReSend()
		{
			state = CmdState.SentAndWaitingForResponse;

			LoggerSingleton<GlobalLogger>.Info("CGS CMD RE-SEND | Command: " + this.GetType().Name + " | Request : " + GetRequestJSONed());

			// Reuses the message object that Send created, so ReSend must only follow a Send.
			telbetoCGSMessage.Resend();

			requestSendingTime = null;
			if (Env.serverTime.HasValidServerTime)
			{
				requestSendingTime = Env.serverTime.UtcNow;
			}
		}

		protected virtual void HandleResponse()
		{
		}

		protected virtual void HandleError(CustomGameServerMessageResponse response)
		{
		}

		protected virtual void HandleSucceed(CustomGameServerMessageResponse response) { }

		/// <summary>
		/// Reached only through ForceSucceed, which already rejects non-Directive flows; Directive
		/// subclasses override this to report a default result.
		/// </summary>
		protected virtual void HandleDefaultResponse()
		{
			throw new Exception("Should only be handled by CmdFlow.Directive commands");
		}

		public CmdRequest GetRequest()
		{
			return request;
		}

		public CmdRequest GetRequest<T>() where T : CmdRequest
		{
			return (T)request;
		}

		public String GetRequestJSONed()
		{
			return JSONCodec.Encode(request);
		}

		public object GetResponse()
		{
			return response;
		}

		public void Update()
		{
			// While the sync load is in flight, each Update only advances it, and the original
			// message is left alone until the load clears cmdSync.
			if(Env.props.SauronsEye && cmdSync != null && cmdSync.state == CmdState.SentAndWaitingForResponse)
			{
				cmdSync.Update();
				return;
			}

			if (telbetoCGSMessage != null && telbetoCGSMessage.complete && cmdSync == null)
			{

				// The payload is read as a string for logging and printouts.
				responseJSONed = (String)telbetoCGSMessage.response.payload;

				response = telbetoCGSMessage.response.payload;

				if(telbetoCGSMessage.succeeded)
				{
					// The first successful completion with SauronsEye on starts the state
					// comparison and returns; the stored result is processed on a later Update
					// once playStatesSyncChecked is set.
					if (Env.props.SauronsEye && IsPlayStateSynchronizationRequired() && clientStateSnapshot != null && !playStatesSyncChecked)
					{
						CheckPlayStatesSync();
						return;		
					}
					else
					{
						state = CmdState.ReceivedResponse;
						succeededTime = Env.serverTime.UtcNow;

						LoggerSingleton<GlobalLogger>.Info("CGS CMD RESPONSE | Command: " + this.GetType().Name + " | Request : " + GetRequestJSONed() + " | Response: " + responseJSONed);

						response = BuildResponse((String)telbetoCGSMessage.response.payload);

						HandleSucceed(telbetoCGSMessage.response);
						HandleResponse();

						// The send time goes to the play rules only when play state is loaded, and
						// clearing it stops a second write for the same send.
						if (Env.flags.Has(EnvFlags.PlayStateLoaded) && requestSendingTime.HasValue)
						{
							Env.play.rules.SetLastRequestTime(requestSendingTime.Value);
							requestSendingTime = null;
						}
					}
				}
				else
				{
					// sauron
					if(Env.props.SauronsEye && !playStatesSyncChecked && telbetoCGSMessage.response.description.Contains("CGS_FAILURE: ") && !telbetoCGSMessage.response.description.Contains("Opponent not found"))
					{
						// CGS_FAILURE replies, other than a missing opponent, trigger the
						// comparison first; once it passes, the next Update falls through to the
						// ordinary failure path and HandleError.
						CheckPlayStatesSync();
						return;
					}
					else
					{
						state = CmdState.Failed;
				
						string answer = "CGS CMD ERROR | Command: " + this.GetType().Name + " | Description: " + telbetoCGSMessage.response.description + " | Request: " + GetRequestJSONed();

						LoggerSingleton<GlobalLogger>.Error(answer);

						HandleError (telbetoCGSMessage.response);
					}				
				}
			}	
		}

		void CheckPlayStatesSync()
		{
			// Sends a load request with default parameters; Update then drives it through cmdSync
			// until its response arrives.
			cmdSync = new Cmd_load(new Cmd_load.Request.Parameters());
			cmdSync.OnResponse = delegate(Cmd_load.Response loadResponse) 
			{
				var serverState = loadResponse.data;

				// Compares against the snapshot taken when this command was built, not against the
				// current client state.
				failedSauronsCheck = !StateComparator.CompareStates(clientStateSnapshot, serverState);

				// On mismatch the command fails without HandleError, and the message's description
				// and error type are rewritten to a conflict; cmdSync stays set, so later Updates
				// do nothing more for this command.
				if (failedSauronsCheck)
				{
					state = CmdState.Failed;
					string answer = "CGS CMD SYNC ERROR | Command: " + this.GetType().Name + " | Request: " + GetRequestJSONed();
					LoggerSingleton<GlobalLogger>.Error(answer);
					telbetoCGSMessage.response.description = "CGS_FAILURE: PlayState unsynced";
					telbetoCGSMessage.response.errorType = ErrorType.RESOLVE_CONFLICT_ERROR;
					return;
				}

				playStatesSyncChecked = true;
				cmdSync = null;
			};
			cmdSync.Send();
		}

		public string GetPrintout()
		{
			string res = "CGS REQUEST: " + GetRequestJSONed();
			// responseJSONed is printed only after a reply has arrived, which is signalled by
			// response being non-null.
			if (response != null)
				res += " | CGS RESPONSE: " + responseJSONed;
			return res;
		}

		public void Terminate()
		{
			if (telbetoCGSMessage != null)
				telbetoCGSMessage.Cancel();
		}

		/// <summary>
		/// Cancels the pending message and marks success locally; telbetoCGSMessage must already
		/// exist, so this has to come after Send.
		/// </summary>
		public void ForceSucceed()
		{
			if (flow != CmdFlow.Directive)
				throw new Exception("Cannot be used for non CmdFlow.Directive commands");

			telbetoCGSMessage.Cancel();

			state = CmdState.ReceivedResponse;
			succeededTime = Env.serverTime.UtcNow;

			LoggerSingleton<GlobalLogger>.Info("CGS CMD DEFAULT RESPONSE | Command: " + this.GetType().Name + " | Request : " + GetRequestJSONed());

			HandleDefaultResponse();
		}

		public virtual string GetStatusMessage()
		{
			return null;
		}

		public string GetName()
		{
			// For example, Cmd_buyArmor gives buyArmor.
			return this.GetType().Name.Replace("Cmd_", String.Empty);
		}
	}

	public class CmdRequest
	{
		public int id;
	}
}
