using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using zenmetor.Telbeto;
using UnityEngine;

namespace Services
{
	public class TelbeTo : Service
	{
		const float timeoutS = 5.0f;
		public const string TELBETO_REGISTER_KEY = "TelbeTo.Registered";

		[Flags]
		public enum State { 	
			CONNECTION_ESTABLISHED = 1,
		}

		public class Logger : LoggerSingleton<Logger> {
			public Logger() {
				SetLoggerName("GlobalLogger.TelbeTo");
			}
		}

		public FlagsWrapper<State> state = new FlagsWrapper<State>();

		public DateTime? lastHeartBeatTime { get; private set; }

		public Action OnTelbeToDisconnect;
		public Action<Exception, List<StackFrame>> OnTelbeToException;

		string cgsServerCode;
		string edgeDistribtorUri;
		ActionSequence authenticationOpp;

		public virtual void Initialize(string cgsServerCode, string gameCode, string edgeDistribtorUri)
		{
			GlobalLogger.Info("CK3 NETWORK: Using Zenmetor.CGS id = " + cgsServerCode);
			GlobalLogger.Info("CK3 NETWORK: Using Zenmetor.GameCode = " + gameCode);

			this.cgsServerCode = cgsServerCode;
			this.edgeDistribtorUri = edgeDistribtorUri;

			zenmetor.Telbeto.Telbeto.Instance.loginType = LoginType.NONE;
			
			zenmetor.Telbeto.Telbeto.Instance.InitTelbeto(gameCode, null, Handle_TelbetoLogMessage, Handle_TelbetoDisconnect, Handle_TelbetoException, edgeDistribtorUri, null, /*resetConnection=*/ true);
			TelbetoClient.Instance.OnUtcHeartbeat += (currentTime)=> {
				lastHeartBeatTime = currentTime;
			};
		}

		public virtual void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
		{
			LoginState currentLoginState = 	zenmetor.Telbeto.Telbeto.Instance.Login((result) => LangUtils.InvokeEvent(Handle_AuthenticationResult, result));
			Logger.Info("AUTHENTICATING REQUEST. STATE: " + currentLoginState);
			switch(currentLoginState)
			{
				case LoginState.LOGIN_IN_PROGRESS: 
					break;
				case LoginState.ALREADY_LOGGED_IN:
					LangUtils.InvokeEvent(Handle_AuthenticationResult, true);
					break;
				case LoginState.ERROR:
					LangUtils.InvokeEvent(Handle_AuthenticationResult, false);
					break;
				default:
					break;
			}
		}

		void Handle_TelbetoLogMessage(string messageText, LogLevel logLevel, int systemId)
		{
			switch (logLevel)
			{
				case LogLevel.LOG_LEVEL_DEBUG:
					Logger.Debug("CK3 TELBETO: " + messageText);
					break;
				case LogLevel.LOG_LEVEL_ERROR:
					Logger.Error("CK3 TELBETO: " + messageText);
					break;
				case LogLevel.LOG_LEVEL_WARN:
					Logger.Warn("CK3 TELBETO: " + messageText);
					break;
				case LogLevel.LOG_LEVEL_INFO:
					Logger.Info("CK3 TELBETO: " + messageText);
					break;
			}
		}

		void Handle_TelbetoDisconnect(DisconnectReason reason, string description)
		{
			if (description.Contains("Player is already logged in. Closing") || description.Contains("Player is already present in system."))
			{
				if (!CustomAndroidUtils.networkSignInErrorPopupShowing)
				{

					 UnityEngine.Debug.LogError("DDD: TelbeTo.Handle_TelbetoDisconnect -> " + description);
				
					 #if UNITY_ANDROID || UNITY_IOS
					 if(CustomAndroidUtils.isGameLoaded)
					 {
						Zenmetor.ContractKiller3.StandardDialog.CreateOK("User Already Signed In", "User is already signed in from a different device.",
							ASocial_Wrapper.Instance.AndroidGameServices.UserAlreadySignedInResolution);
					 }
					 else
					 {
						Zenmetor.ContractKiller3.EnvComponent.Instance.UserAccountConflictPopup();
					 }
					
					 CustomAndroidUtils.networkSignInErrorPopupShowing = true;	
					 #endif	
				}
			}

			Logger.Error("CK3 TELBETO DISCONNECTED: " + reason + ", description = " + description);

			LangUtils.InvokeEvent(OnTelbeToDisconnect);

			Connect();
		}

		void Handle_TelbetoException(Exception ex, List<StackFrame> stackFrames)
		{
			Logger.Error("CK3 TELBETO EXCEPTION: " + ex.Message + ", stackFrames=" + LangUtils.JoinToString(stackFrames, (sf) => sf.ToString()));
			LangUtils.InvokeEvent(OnTelbeToException, ex, stackFrames);

		    ReConnect();
		}

		public override void Update()
		{
			base.Update();
			
			if(srvState == SrvState.Running)
			{
				zenmetor.Telbeto.Telbeto.Instance.Think();
			}
		}

		public virtual CustomGameServerMessageMessage SendCGSMessage(string requestBody, float timeOut)
		{
			Logger.Info("SendCGSMessage. Request: {0}", requestBody);
			return zenmetor.Telbeto.Telbeto.Instance.CustomGameServerMessage(requestBody, cgsServerCode, responseBody => {
			}, timeOut == 0f ? Env.netflow.GetOperationTimeout(OperationCode.TelbeToCGSMessage) : timeOut);
		}

		public virtual void GetLeaderboardEntriesByRankRange(string leaderboardTelbeToId, long from, long to, Action<GetLeaderboardEntriesByRankRangeMessage> onResponse)
		{
			zenmetor.Telbeto.Telbeto.Instance.GetLeaderboardEntriesByRankRange(leaderboardTelbeToId, from, to, EntityType.PLAYER, resp => LangUtils.InvokeEvent(onResponse, resp), Env.netflow.GetOperationTimeout(OperationCode.TelbeToLBEntriesByRankRange));
		}

		public virtual void GetLeaderboardPlayerEntry(string leaderboardTelbeToId, Action<GetLeaderboardEntriesMessage> onResponse)
		{
			string myTelbeToId = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId;
			zenmetor.Telbeto.Telbeto.Instance.GetLeaderboardEntries(leaderboardTelbeToId, new List<string>{myTelbeToId}, EntityType.PLAYER, resp => LangUtils.InvokeEvent(onResponse, resp), Env.netflow.GetOperationTimeout(OperationCode.TelbeToLBPlayerEntry));
		}

		public virtual void SetLeaderboardPlayerEntry(string leaderboardTelbeToId, long score, Action<SetLeaderboardEntryMessage> onResponse)
		{
			string myTelbeToId = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId;
			zenmetor.Telbeto.Telbeto.Instance.SetLeaderboardEntry(new LeaderboardEntry(leaderboardTelbeToId, myTelbeToId, score), resp => LangUtils.InvokeEvent(onResponse, resp));
		}

		void Authenticate()
		{
			if(authenticationOpp != null)
			{
				Logger.Error("CK3 TELBETO TERMINATING PREVIOUS AUTHENTICATION FLOW.");
				authenticationOpp.Terminate();
			}

			authenticationOpp = new ActionSequence(
				new ActionDelayRealtimeSec(1f),
				new Authentication(
				delegate	// success
				{
					Logger.Info("CK3 TELBETO SUCCESS AUTHENTICATION.");
					state.Set(State.CONNECTION_ESTABLISHED);
					RegisterIfNotYet();
					Env.networkWatchdog.Reset();
					authenticationOpp = null;
				},
				delegate	//failed
				{
					Logger.Info("CK3 TELBETO FAIL AUTHENTICATION.");
					state.Reset(State.CONNECTION_ESTABLISHED);									
					authenticationOpp = null;
				        ReConnect();
				},
				delegate	// timeout
				{
					Logger.Info("CK3 TELBETO FAIL AUTHENTICATION BY TIMEOUT.");
					state.Reset(State.CONNECTION_ESTABLISHED);
					authenticationOpp = null;
				        ReConnect();
				}
				)
			);
				
			authenticationOpp.Start();
		}	
		
		void RegisterIfNotYet()
		{
			// As we now have a persistant TelbeToId also for users that still haven't attached the game to Telbeto, we 
			// have created a PlayerPrefs key that will explicitly tell us if the user is registered or not..
			
			string registered = PlayerPrefs.GetString(TELBETO_REGISTER_KEY, string.Empty);
			if (registered == string.Empty)
			{
				PlayerPrefs.SetString(TELBETO_REGISTER_KEY, "True");
				PlayerPrefs.Save();
			}
		}

		public void Connect()
		{
			state.Reset(State.CONNECTION_ESTABLISHED);

			if(!TelbetoClient.Instance.IsConnected())
			{
				TelbetoClient.Instance.Connect();
			}
			else
			{
				TelbetoClient.Instance.Disconnect();
			}
			Authenticate();
		}
		
		public void ReConnect()
		{
		    Restart();		    
		}

		public bool IsConnectionEstablished()
		{
			return state.Has(State.CONNECTION_ESTABLISHED);
		}

		public void Restart()
		{
			Initialize(Env.ids.cgsCode, Env.ids.gameCode, edgeDistribtorUri);
			Connect();
		}

		void Log(string message)
		{
			Logger.Info("CK3 TELBETO: " + message);
		}

		void ResetTelbetoUser()
		{
			zenmetor.Telbeto.Telbeto.Instance.DeleteAllAttributes(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId, (DeleteAllAttributesMessage deleteAllAttributesMessage) => 
			{
				haveAnswer = true;
				Log("Response succeeded: " + deleteAllAttributesMessage.succeeded);
			});
		}

		bool haveAnswer;

		public virtual void ResetUser()
		{
			const float timeOut = 5;

			Log("Starting");

			haveAnswer = false;
			float startTime = Time.realtimeSinceStartup;

			if(zenmetor.Telbeto.Telbeto.Instance.loginType == LoginType.NONE)
			{
				zenmetor.Telbeto.Telbeto.Instance.InitTelbeto(Env.ids.gameCode
					, null
					, (string messageText, LogLevel logLevel, int systemId) => 
					{
						if(logLevel == LogLevel.LOG_LEVEL_ERROR)
						{
							Log(messageText);
							haveAnswer = true;
						}
					}
					, 	(DisconnectReason reason, string description) => 
					{
						Log("Disconnected: " + reason + ", description = " + description);
						haveAnswer = true;
					}
					, (Exception exception, List<StackFrame> stackTrace) => 
					{
						StringBuilder binOfCrapSB = new StringBuilder();
						foreach (StackFrame stackFrame in stackTrace)
						{
							binOfCrapSB.AppendLine(stackFrame.ToString());
						}

						string sb = binOfCrapSB.ToString();
						Log("Network error: " + exception.Message + ", stackTrace: " + sb);
						
						haveAnswer = true;
					}
					, edgeDistribtorUri
					, null /*gameProperties*/
					, /*resetConnection=*/ true);

				zenmetor.Telbeto.Telbeto.Instance.Login((bool success) => {
					if(!success)
					{
						Log("Auth error");
						haveAnswer = true;
						return;
					}
					ResetTelbetoUser();
				});
			}
			else
			{
				ResetTelbetoUser();
			}

			while(!haveAnswer)
			{
				zenmetor.Telbeto.Telbeto.Instance.Think();

				if(Time.realtimeSinceStartup - startTime >= timeOut)
				{
					Log("Timeout");
					return;
				}
			}
		}

		public void Shutdown()
		{
			zenmetor.Telbeto.Telbeto.Instance.Disconnect();
		}
	}
}
