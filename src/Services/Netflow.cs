/*
 * Runs network operations one at a time: ExecuteOperation starts an operation at once when nothing
 * is ongoing or queued, otherwise appends it to a FIFO list that advances when the ongoing one
 * reports success. Operations report back through HandleOperationSucceed and
 * HandleOperationException, and reports from anything but the ongoing operation are dropped. A
 * failure is either stored while deferral is on and replayed by EnableExceptionsHandling, answered
 * by the auto-resolver through the operation's OnFinish, or turned into a NetworkErrorDesc for the
 * watchdog. FlushOperationsQueue waits until the queue, the ongoing slot and startable CGS
 * commands are all empty; Restart clears everything.
 */
namespace Services {
	using System;
	using System.Collections.Generic;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Game.Server;

	public class Netflow: Service {

		/// <summary>
		/// Bits combine: deferral, a running flush and the auto-resolver can all be set together.
		/// </summary>
		[Flags]
		public enum Status {
			DefferExceptionHandling = (1 << 0),
			FlushingOperations      = (1 << 1),
			AutoResolverException   = (1 << 2)
		}

		/// <summary>
		/// Seconds per operation; SetOperationTimeout adds or overwrites, and GetOperationTimeout
		/// throws KeyNotFoundException for a code not in the table.
		/// </summary>
		Dictionary<OperationCode, int> operationTimeouts = new Dictionary<OperationCode, int> {
			{ OperationCode.TelbeToInit,                  40 },
			{ OperationCode.DCPUpdate,                  30 },
			{ OperationCode.StatusCheck,                20 },
			{ OperationCode.ServerRequest,              50 },
			{ OperationCode.IAPPurchase,                30 },
			{ OperationCode.TelbeToAuthenticate,          15 },
			{ OperationCode.TelbeToCGSMessage,            15 },
			{ OperationCode.TelbeToLBPlayerEntry,         20 },
			{ OperationCode.TelbeToLBEntriesByRankRange,  30 },
			{ OperationCode.TelbeToABTesting,             10 },
			{ OperationCode.TelbeToMail,                  10 },
			{ OperationCode.RequestFindOpponent,        30 },
			{ OperationCode.RequestDuplicate,           7  },
			{ OperationCode.NetworkConnection,          7  }
		};
			
		public FlagsWrapper<Status> status = new FlagsWrapper<Status>();

		Operation						ongoingOperation;
		List<Operation> 				pendingOperations = new List<Operation>();
		/// <summary>
		/// Holds the last deferred failure as an operation and error pair, replayed by
		/// EnableExceptionsHandling.
		/// </summary>
		Operation 						pausedExceptionOpp = null;
		OperationError 					pausedExceptionErr = null;
		GameAction 						flushingOperation;

		public void SetOperationTimeout(OperationCode opp, int maxTimeSec) {
			operationTimeouts[opp] = maxTimeSec;
		}

		public int GetOperationTimeout(OperationCode opp) {
			return operationTimeouts[opp];
		}

		public void FlushOperationsQueue(Action onFinished) {
			
			// Flushing first replays any deferred failure and switches the auto-resolver off, so
			// failures during the flush reach the dialog path.
			EnableExceptionsHandling();
			DisableAutoResolver();

			// When idle, the StatusCheck starts at once and becomes ongoing, so the early exit
			// below is only taken if it has already reported success by the time Start returns.
			ExecuteOperation(new StatusCheck());

			if(pendingOperations.Count == 0 && ongoingOperation == null && !Env.cgs.HasPendingMessages()) {
				LoggerSingleton<GlobalLogger>.Info("NETFLOW. NO ACTIVE OPERATIONS. END FLUSH OPERATIONS QUEUE.");
				LangUtils.InvokeEvent(onFinished);
				return;
			}

			// A second flush request while one is running attaches its callback to the running
			// flush instead of starting another.
			if(flushingOperation != null && flushingOperation.actionState == ActionState.Started) {
				flushingOperation.OnFinish += delegate(GameAction obj) {
					LangUtils.InvokeEvent(onFinished);
				};
				return;
			}

			LoggerSingleton<GlobalLogger>.Info("NETFLOW. FLUSH OPERATIONS QUEUE. COUNT = " + pendingOperations.Count);

			status.Set(Status.FlushingOperations);

			// Waits one realtime second, then holds until the queue and ongoing slot are empty and
			// no CGS command is still pending for start.
			flushingOperation =	new ActionSequence (
				new ActionDelayRealtimeSec(1),
				new ActionTrigger(delegate() {
					return pendingOperations.Count == 0 && ongoingOperation == null && Env.cgs.GetQueue().FindAll(delegate(Cmd cmd) {
						return cmd.state == CmdState.PendingForStart;
					}).Count == 0;
				})
			);

			flushingOperation.OnFinish += delegate(GameAction obj) {
				LoggerSingleton<GlobalLogger>.Info("NETFLOW. END FLUSH OPERATIONS QUEUE.");
				status.Reset(Status.FlushingOperations);
				LangUtils.InvokeEvent(onFinished);
			};

			flushingOperation.Start();
		}

		public void ExecuteOperation(Operation operation) {
			if(pendingOperations.Count == 0 && ongoingOperation == null) {
				LoggerSingleton<GlobalLogger>.Info("NETFLOW. NETWORK OPERATION IMMEDIATE & DIRECT EXECUTE: " + operation.GetPrintout());
				StartOperation(operation);
			} else {
				LoggerSingleton<GlobalLogger>.Info("NETFLOW. NETWORK OPERATION PUT TO QUEUE: " + operation.GetPrintout());
				// Queued operations are started in insertion order by StartNextOperationInQueue.
				pendingOperations.Add(operation);
			}			
		}

		void StartNextOperationInQueue() {
			if(pendingOperations.Count > 0) {
				var operation = pendingOperations[0];
				LoggerSingleton<GlobalLogger>.Info("NETFLOW. NETWORK OPERATION EXECUTED FROM QUEUE: " + operation.GetPrintout());
				// Removed before starting, so the list never contains the ongoing operation it
				// came from.
				pendingOperations.Remove(operation);
				StartOperation(operation);
			}
		}

		public void EnableExceptionsHandling() {
			status.Reset(Status.DefferExceptionHandling);

			if(pausedExceptionOpp != null) {
				HandleOperationException(pausedExceptionOpp, pausedExceptionErr);
			}
		}

		public void DisableExceptionsHandling() {
			status.Set(Status.DefferExceptionHandling);
			pausedExceptionErr = null;
			pausedExceptionOpp = null;
		}

		public void EnableAutoResolver() {
			status.Set(Status.AutoResolverException);
		}

		public void DisableAutoResolver() {
			status.Reset(Status.AutoResolverException);
		}

		void StartOperation(Operation operation) {
			LoggerSingleton<GlobalLogger>.Info("NETFLOW. NETWORK OPERATION START: " + operation.GetPrintout());
			ongoingOperation = operation;
			operation.Start();
		}

		public void HandleOperationSucceed(Operation opp) {

			// Late or duplicate reports from an operation that is no longer ongoing are logged and
			// ignored.
			if(opp != ongoingOperation) {
				LoggerSingleton<GlobalLogger>.Error("NETFLOW. ATTEMPTING TO FINISH WITH SUCCESS OPERATION WHICH IS NOT ONGOING: " + opp.GetPrintout());
				return;
			}

			LoggerSingleton<GlobalLogger>.Info("NETFLOW. NETWORK OPERATION SUCCESS: " + opp.GetPrintout());
			pendingOperations.Remove(ongoingOperation);
			ongoingOperation = null;
			// The next queued operation starts only on success; a failure leaves ongoingOperation
			// set, so the queue does not advance from that path.
			StartNextOperationInQueue();
		}

		public void HandleOperationException(Operation opp, OperationError error) {

			if(opp != ongoingOperation) {
				LoggerSingleton<GlobalLogger>.Error("NETFLOW. ATTEMPTING TO FINISH WITH ERROR OPERATION WHICH IS NOT ONGOING: " + opp.GetPrintout());			
				return;
			}

			// While deferred, only the latest failure is kept, replacing any earlier one.
			if(status.Has(Status.DefferExceptionHandling)) {
				pausedExceptionOpp = opp;
				pausedExceptionErr = error;
				return;
			}
				
			LoggerSingleton<GlobalLogger>.Error("NETFLOW. NETWORK OPERATION EXCEPTION: " + error.GetPrintout());

			var caption 					= Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR");
			var message 					= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "UNKNOWN ERROR");
			// Fail codes without a case below keep these defaults: generic caption, "UNKNOWN
			// ERROR", a Close dialog, and the error code appended.
			var dialogType 					= ErrorDialogType.Close;

			var autocloseEnable 			= false;
			var printoutToUserRequired 		= true;
			var printoutAdvancedToUI        = false;

			switch(error.failCode) {

			case OperationFailCode.OperationTimeout:
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "UNABLE TO CONNECT TO SERVER. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
				// DCPUpdate always clears canBeRetried before reporting, so its timeout gets the
				// Restart dialog.
				dialogType = error.canBeRetried ? ErrorDialogType.Retry : ErrorDialogType.Restart;
				break;

			case OperationFailCode.AuthenticationFail:
			case OperationFailCode.AuthenticationTimeout:
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "UNABLE TO CONNECT TO SERVER. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
				dialogType = ErrorDialogType.Retry;
				break;

			case OperationFailCode.PlayerIsBanned:
				caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption", "ERROR");
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "YOU ARE BANNED!");
				printoutAdvancedToUI = false;
				printoutToUserRequired = false;
				dialogType = ErrorDialogType.NoButtons;
				break;

			case OperationFailCode.ServerResponseTimeout:
			case OperationFailCode.ServerResponsedFail:
			case OperationFailCode.ServerExchangeLost:
			case OperationFailCode.TelbetoMessageError:
			case OperationFailCode.TelbetoException:
				if(error.canBeRetried) {
					message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
					dialogType = ErrorDialogType.Retry;
				} else {
					if(!error.localizedMessage) {
						message	= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "FAILED TO SYNCHRONIZE WITH SERVER");
					}
					dialogType = ErrorDialogType.Restart;
				}
				break;

			case OperationFailCode.IAPProductsValidationFail:
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "UNABLE TO COMPLETE TRANSACTION. PLEASE TRY AGAIN");
				dialogType = ErrorDialogType.RetryOrClose;
				break;

			case OperationFailCode.IAPTransactionFail:
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "UNABLE TO COMPLETE TRANSACTION. PLEASE TRY AGAIN");
				dialogType = ErrorDialogType.Close;
				break;

			case OperationFailCode.IAPPurchaseValidationFail:
			case OperationFailCode.IAPPurchaseValidationReject:
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. THE GAME WILL NOW RESTART");
				dialogType = ErrorDialogType.Restart;
				break;

			case OperationFailCode.DCPFailed:
			case OperationFailCode.DCPConfigsFailed:
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
				dialogType = ErrorDialogType.Restart;
				// A StatusCheck failing with a DCP code shows the dialog without the error code
				// line.
				if(error.oppCode == OperationCode.StatusCheck) {
					printoutToUserRequired = false;
				}
				break;

			case OperationFailCode.DCPClientObsolete:
			case OperationFailCode.DCPClientDeprecated:
				caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption", "VERSION UPDATE");
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "A NEW VERSION OF THE GAME IS REQUIRED. PLEASE UPDATE  THE GAME TO CONTINUE PLAYING");
				printoutAdvancedToUI = false;
				printoutToUserRequired = false;
				dialogType = ErrorDialogType.Update;
				break;

			case OperationFailCode.ServerChangedVersion:
				caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption", "CONTENT UPDATE");
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "NEW CONTENT IS AVAILABLE. PLEASE, RESTART THE GAME");
				printoutAdvancedToUI = false;
				printoutToUserRequired = false;
				dialogType = ErrorDialogType.Restart;
				break;

			case OperationFailCode.ServerMaintenance:
				caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network maintenance", "SERVER MAINTENANCE");
				// Maintenance and throttle show the message text carried in the error itself.
				message = error.message;
				printoutAdvancedToUI = false;
				printoutToUserRequired = false;
				dialogType = ErrorDialogType.Restart;
				break;

			case OperationFailCode.ServerThrottle:
				caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network maintenance", "SERVER OVERLOADED");
				message = error.message;
				printoutAdvancedToUI = false;
				printoutToUserRequired = false;
				dialogType = ErrorDialogType.Restart;
				break;

			case OperationFailCode.DiskOutOfFreeSpace:
				caption = Zenmetor.Localization.Strings.GetParticularString("Dialog caption for disk error", "ERROR");
				message = Zenmetor.Localization.Strings.GetParticularString("Dialog message for disk error", "YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.");
				dialogType = ErrorDialogType.Restart;
				break;

			default:
				break;
			}

			LoggerSingleton<GlobalLogger>.Info("NETFLOW. ERROR FAIL CODE = {0}. NEED ERROR DIALOG TYPE = {1}", error.failCode, dialogType);

			printoutAdvancedToUI = false;
			if(printoutToUserRequired) {
				var printoutError = Zenmetor.Localization.Strings.GetParticularString("Error message", "ERROR CODE");
				// If the localized "ERROR CODE" text contains {0}, the error path is substituted
				// into it; otherwise it is appended after a space, giving e.g. "ERROR CODE "
				// followed by the path.
				message += "\n\n" + (printoutError.Contains("{0}") ? string.Format(printoutError, error.GetErrorPath()) : string.Format("{0} {1}", printoutError, error.GetErrorPath()));
			}

			if(autocloseEnable && dialogType == ErrorDialogType.Close) {
				LoggerSingleton<GlobalLogger>.Info("NETFLOW. NETWORK OPERATION AUTOCLOSED: " + error.GetPrintout());
				Close();
			} else {

				// With the auto-resolver on, Retry, RetryOrClose, Close and Update shows no dialog
				// and acts when the operation raises OnFinish instead; Restart and NoButtons still
				// fall through to the dialog.
				if(status.Has(Status.AutoResolverException)) {
					// Declared as null first so each handler can refer to itself and unsubscribe
					// after running once.
					Action<GameAction> finishAction = null;
					switch(dialogType) {
					case ErrorDialogType.RetryOrClose:
					case ErrorDialogType.Retry:
						finishAction = delegate(GameAction obj) {
							LoggerSingleton<GlobalLogger>.Info("NETFLOW. AUTORESOLVER. NETWORK OPERATION RETRY: " + error.GetPrintout());
							Retry();
							opp.OnFinish -= finishAction;
						};
						break;
					case ErrorDialogType.Close:
						finishAction = delegate(GameAction obj) {
							LoggerSingleton<GlobalLogger>.Info("NETFLOW. AUTORESOLVER. NETWORK OPERATION CLOSED BY USER: " + error.GetPrintout());
							Close();
							opp.OnFinish -= finishAction;
						};
						break;
					case ErrorDialogType.Update:
						finishAction = delegate(GameAction obj) {
							LoggerSingleton<GlobalLogger>.Info("NETFLOW. AUTORESOLVER. CHOSED TO UPDATE CLIENT: " + error.GetPrintout());
							UnityEngine.Application.OpenURL(ForcedUpdate.GetUpdateURL());
							opp.OnFinish -= finishAction;
						};
						break;
					}

					if(finishAction != null) {
						opp.OnFinish += finishAction;
						return;
					}
				}

				var networkErrorDesc = new NetworkErrorDesc();
				networkErrorDesc.caption = caption;
				networkErrorDesc.message = message;
				networkErrorDesc.dialogType = dialogType;
				networkErrorDesc.errCode = error.GetErrorPath();
				if(printoutAdvancedToUI) {
					networkErrorDesc.printoutUI = error.GetPrintoutForUI();
				}
				
				// Only reached when no auto-resolver handler was attached.
				Env.networkWatchdog.ErrorDispatch(networkErrorDesc);
			}
		}

		public void Restart() {

			// A new wrapper clears all three flags at once, including deferral and a running
			// flush.
			status = new FlagsWrapper<Status>();
			
			if(ongoingOperation != null){
				try{
					// Only a still-running operation is terminated, and an exception from
					// Terminate is logged so the reset still completes.
					if(ongoingOperation.actionState != ActionState.Finished && ongoingOperation.actionState != ActionState.Terminated) {
						ongoingOperation.Terminate();
					}
				}catch(Exception e){
					LoggerSingleton<GlobalLogger>.Info("NETFLOW. ERROR TERMINATING OPERATION: " + e.Message);
				}		
			}
			ongoingOperation = null;

			pausedExceptionErr = null;
			pausedExceptionOpp = null;

			if(flushingOperation != null) {
				flushingOperation.Terminate();
			}

			// Queued operations are dropped without being started or told.
			pendingOperations.Clear();

			DisableAutoResolver();

			Env.networkWatchdog.Reset();
			Env.networkWatchdog.ClearDialogs();
		}

		public void Retry() {
			
			// Retry and Close act only on the ongoing operation; with none, Retry does nothing and
			// Close only resets the watchdog.
			if(HasOngoingOperation()) {
				ongoingOperation.Retry();
			}
		}

		public void Close() {

			if(HasOngoingOperation()) {
				ongoingOperation.Close();
			}

			Env.networkWatchdog.Reset();
		}	

		public bool HasOngoingOperation() {
			return ongoingOperation != null;
		}

		public string GetDebugInfo() {
			// Produces e.g. "Queue: a | b | Ongoing: c", each part from that operation's
			// GetDebugInfo.
			var info = "Queue: " + LangUtils.JoinToString<Operation>(pendingOperations, o => o.GetDebugInfo(), " | ");
			if(ongoingOperation != null) {
				info += " | Ongoing: " + ongoingOperation.GetDebugInfo();
			}
			return info;
		}
	}
}
