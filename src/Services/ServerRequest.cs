/*
 * Runs game-server commands and environment status checks as retryable operations. ServerRequest
 * wraps one Cmd. Start resets its counters and launches a watchdog sequence that calls AttemptSend
 * and fails the request if it is still running when the timeout ends. AttemptSend waits for a
 * connection, sends or resends the command, waits for a final state, then sorts the server
 * response into success, a delayed or immediate resend, or an error. StatusCheck fetches the
 * remote environment config, fails on maintenance or an obsolete or deprecated client, and
 * otherwise applies the PVP throttle, timeouts and retry count. Both report their outcome to
 * Env.netflow through their FinishWith methods.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

using OperationSet = System.Collections.Generic.List<Services.Operation>;

namespace Services
{	
	public class ServerRequest : Operation 
	{
        /// <summary>
        /// Cap checked only after a failed response arrives, using a strict greater-than, so the
        /// operation gives up when the sixth send comes back failed (6 &gt; 5) and then sets
        /// canBeRetried to false.
        /// </summary>
        const int MAX_TOTAL_SEND_ATTEMPTS = 5;
        /// <summary>
        /// Number of delayed resends allowed for DUPLICATE_TRANSACTION_WAITING. With 2, the third
        /// waiting response falls through to the flow-based failure.
        /// </summary>
        int MAX_DUP_WAITING_SEND_ATTEMPTS = 2;
        /// <summary>
        /// Number of immediate resends allowed after a TIMEOUT error response. With 2, the third
        /// timeout fails with TelbetoMessageError.
        /// </summary>
        int MAX_TIMEOUT_SEND_ATTEMPTS = 2;

        private Cmd cgsCmd;
		private OperationError error;
        /// <summary>
        /// Error types from each failed response, in arrival order. FinishWithError joins them with
        /// "-&gt;" in front of the printout, for example "ErrChain: TIMEOUT-&gt;TIMEOUT | ...".
        /// </summary>
        private List<ErrorType> issuesChain = new List<ErrorType>();

		private int totalSendAttempts;
		private int timeoutSendAttempt;
		private int dupWaitingSendAttempts;

		/// <summary>
		/// Reset does not clear this, so it carries over into the next Start. The watchdog sets it
		/// on timeout, and the next first send then uses ReSend on the existing message instead of
		/// building a new one.
		/// </summary>
		private bool useResendOnStart;
		/// <summary>
		/// Pipeline for the current send. AttemptSend and the duplicate-waiting delay replace it,
		/// and TerminateOperation stops whichever one is current.
		/// </summary>
		private GameAction operationSequence;
		private GameAction timeoutSequence;
		/// <summary>
		/// Becomes true only after the connection trigger passes in the current attempt. The
		/// watchdog uses it to choose between OperationTimeout and AuthenticationTimeout.
		/// </summary>
		private bool authenticated;

		public ServerRequest(Cmd cgsCmd)
		{
			this.cgsCmd = cgsCmd;
		}

        public override string GetPrintout()
        {
            return base.GetPrintout() + " | " + cgsCmd.GetPrintout();
        }

        public override string GetDebugInfo()
        {
            // Strips the "Cmd_" prefix from the command type name, so Cmd_finishDuel gives
            // "finishDuel".
            return cgsCmd.GetType().Name.Replace("Cmd_", string.Empty);
        }

        public override void Start()
		{
			NetworkAnalytics.Event.Started(NetworkAnalytics.Event.Type.ServerRequest);

            base.Start();
            // Clears counters, the issue chain and the error object before the watchdog starts, so
            // every Start or Retry begins with fresh failure data.
            Reset();

			status.Set(Operation.Status.EXECUTING);
            
			// The watchdog shows the command's status message, starts the first send, then waits
			// for the configured ServerRequest timeout in real time. The timer runs alongside the
			// send pipeline and does not wait for it.
			timeoutSequence = new ActionSequence(
				new ActionCall(() => {
					string message = cgsCmd.GetStatusMessage();
					if (!string.IsNullOrEmpty(message)) {
						// The modal overlay is only entered when the command supplies a message.
						// Both finish paths call LeaveModalMode regardless.
						EnterModalMode(message);
					}
					AttemptSend();
				}),
				new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.ServerRequest)),
				new ActionCall(() => {
					// Does nothing once the operation has left the Started state, so a request
					// that already finished is not failed again by a late timer.
					if (actionState == ActionState.Started)
					{
                        // Marks that the server may already hold the message, so the next Start
                        // resends it instead of sending a new one.
                        useResendOnStart = true;
                        if (authenticated)
                        {
                            LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION TIMEOUT.");
                            error.failCode = OperationFailCode.OperationTimeout;
                            error.canBeRetried = true;
                            FinishWithError();
                        }
                        else
                        {
                            LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION AUTHENITICATION TIMEOUT.");
                            error.failCode = OperationFailCode.AuthenticationTimeout;
                            error.canBeRetried = true;
                            FinishWithError();
                        }
					}
				})
			);

            LoggerSingleton<GlobalLogger>.Info("ServerRequest. TIMEOUT SEQUENCE OPERATION START.");
            timeoutSequence.Start();
		}

		/// <summary>
		/// Resets per-run state. The command, useResendOnStart and the sequence fields are left
		/// alone.
		/// </summary>
		private void Reset()
		{
			totalSendAttempts = 0;
			timeoutSendAttempt = 0;
			dupWaitingSendAttempts = 0;
			authenticated = false;
            issuesChain.Clear();
            error = new OperationError()
            {
                oppCode =OperationCode.ServerRequest,
                canBeRetried = true
            };
		}

        /// <summary>
        /// Reconnects the transport before restarting. Start then resets the counters and creates a
        /// new watchdog.
        /// </summary>
        public override void Retry()
        {
            base.Retry();
            Env.telbeto.ReConnect();
            Start();
        }

		/// <summary>
		/// Builds and starts the send pipeline. Every retry path in the response handling calls
		/// this again, so totalSendAttempts keeps growing until the cap check ends the loop.
		/// </summary>
		private void AttemptSend(bool forceUsingSend = false)
		{
			// Stops the previous pipeline so only one sequence waits on the command's state at a
			// time.
			if (operationSequence != null) {
				operationSequence.Terminate();
			}
	
			// Cleared again for each attempt, so a timeout while waiting for the connection is
			// reported as an authentication timeout.
			authenticated = false;
			operationSequence = new ActionSequence(
				new ActionTrigger(() => { 
					return Env.telbeto.IsConnectionEstablished(); 
				}),
				new ActionCall(() => 
				{ 
					authenticated = true;
					// Counted only once the connection is up, so time spent waiting for a
					// connection does not use up attempts.
					totalSendAttempts++;
					// Set only by the Question-flow duplicate-success path, which needs a fresh
					// Send rather than a ReSend.
					if (forceUsingSend) {
						cgsCmd.Send();
					} else {
						// Example: after a watchdog timeout, useResendOnStart is true, so the
						// first send after Retry (count 1) calls ReSend as long as a message
						// already exists.
						if (totalSendAttempts == 1 && useResendOnStart && cgsCmd.telbetoCGSMessage != null) {
							cgsCmd.ReSend();
						}
						else if (totalSendAttempts == 1 && !useResendOnStart || cgsCmd.telbetoCGSMessage == null) {
							cgsCmd.Send();
						} else {
							cgsCmd.ReSend();
						}
					}
				}),								
				new ActionTrigger(() => { 
					// Blocks until the command reaches a final state. Either final state moves the
					// pipeline on to the conditional.
					return cgsCmd.state == CmdState.Failed || cgsCmd.state == CmdState.ReceivedResponse; 
				}),																				
				new ActionConditional(() => { 
					return cgsCmd.state == CmdState.ReceivedResponse; 
				}, new ActionCall(() => {
                    useResendOnStart = false;
					LoggerSingleton<GlobalLogger>.Info("ServerRequest. OPERATION SUCCESS. SERVER COMMAND IS SUCCESSFULLY RESOLVED BY SERVER.");
					FinishWithSucceed();
				}), new ActionSequence(
					new ActionCall(() => 
					{
                        useResendOnStart = false;
                        // On failure the code reads the response from the command's message, so a
                        // Failed command is expected to carry a response object here.
                        CustomGameServerMessageResponse r = cgsCmd.telbetoCGSMessage.response;

                        error.telbetoErrCode = cgsCmd.telbetoCGSMessage.response.errorType;
                        error.message = cgsCmd.telbetoCGSMessage.response.description;

                        // Recorded before classification, so every failed response appears in the
                        // chain, including ones that are later retried.
                        issuesChain.Add(error.telbetoErrCode);

                        // Checked before the description matching, so once the cap is passed even
                        // a maintenance or ban response ends with the generic exhausted-attempts
                        // failure.
                        if (totalSendAttempts > MAX_TOTAL_SEND_ATTEMPTS) {
                            LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION FAIL. EXHAUSED MAX POSSIBLE OF ATTEMPTS.");
                            error.canBeRetried = false;
                            FinishWithError();
                        }
                        else if (r.description.Contains("CGS_FAILURE: Invalid version") || r.description.Contains("Invalid CMRS address")) {
                            LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION FAIL. CGS_FAILURE: INVALID VERSION.");
                            error.failCode = OperationFailCode.ServerChangedVersion;
                            error.canBeRetried = true;
                            useResendOnStart = false;
                            FinishWithError();
                        }
                        else if (r.description.Contains("CGS_FAILURE: player is Banned")) {
                            LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION FAIL. CGS_FAILURE: PLAYER IS BANNED.");
                            error.failCode = OperationFailCode.PlayerIsBanned;
                            error.canBeRetried = false;
                            useResendOnStart = false;
                            FinishWithError();
						}
						else if (r.description.Contains("CGS_FAILURE: SERVER_UNDER_MAINTENANCE")) {
                            LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION FAIL. CGS_FAILURE: SERVER UNDER MAINTENANCE.");
							error.failCode = OperationFailCode.ServerMaintenance;
							error.message = Zenmetor.Localization.Strings.GetParticularString("Message", "LID_SERVER_MAINTENANCE_FOR_SEVERAL_MINUTES");
							error.canBeRetried = false;
                            useResendOnStart = false;
							FinishWithError();
                        }
                        else if (cgsCmd is Cmd_validateIAP &&
                                 (r.errorType == ErrorType.IAP_ALREADY_CONSUMED || (cgsCmd as Cmd_validateIAP).transactionRejected))
                        {
                            if (r.errorType == ErrorType.IAP_ALREADY_CONSUMED)
                            {
                                LoggerSingleton<GlobalLogger>.Info("ServerRequest. OPERATION SUCCESS. IAP ALREADY CONSUMED.");
                                FinishWithSucceed();

                                // Runs after FinishWithSucceed and confirms the receipt for the
                                // product id stored on the command.
                                Env.iaps.ConfirmAndroidReceipt((cgsCmd as Cmd_validateIAP).associatedProductId);
                            }
                            else if ((cgsCmd as Cmd_validateIAP).transactionRejected)
                            {
                                if (r.errorType == ErrorType.IAP_ALREADY_CONSUMED)
                                {
                                    LoggerSingleton<GlobalLogger>.Info("ServerRequest. OPERATION SUCCESS. IAP ALREADY CONSUMED.");
                                    FinishWithSucceed();
                                }
                                else
                                {
                                    LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION FAIL. IAP PURCHASE VALIDATION REJECT.");
                                    error.failCode = OperationFailCode.IAPPurchaseValidationReject;
                                    error.canBeRetried = true;
                                    useResendOnStart = false;
                                    FinishWithError();
                                }
                            }
                        }
                        else if (r.description.Contains("CGS_FAILURE: ")) {
                            LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION FAIL. SERVER HAD PROBLEM ON SOLVING REQUEST.");
                            error.failCode = OperationFailCode.ServerResponsedFail;
                            error.canBeRetried = false;
                            FinishWithError();
                        }
						else if (r.errorType == ErrorType.DUPLICATE_TRANSACTION_SUCCESS) {
							// The server reports the transaction as already done. What happens
							// next depends on the command's flow type.
							switch (cgsCmd.flow)
							{
							case CmdFlow.Directive:
                                {
                                    // Marks the command itself as succeeded, because no new
                                    // response will arrive for it.
                                    cgsCmd.ForceSucceed();
                                    LoggerSingleton<GlobalLogger>.Info("ServerRequest. OPERATION DUPLICATE TRANSACTION SUCCESS. SUCCESS.");
                                    FinishWithSucceed();
                                }
								break;
							case CmdFlow.Question:
                                {
                                    LoggerSingleton<GlobalLogger>.Info("ServerRequest. OPERATION DUPLICATE TRANSACTION SUCCESS. FORCE USING SEND.");
                                    // Replaces the current pipeline with a fresh Send so the
                                    // answer can be fetched again.
                                    AttemptSend(forceUsingSend: true);
                                }
								break;
							case CmdFlow.Exchange:
                                {
                                    LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION DUPLICATE TRANSACTION SUCCESS. SERVER EXCHANGE LOST.");
									error.failCode = OperationFailCode.ServerExchangeLost;

									if (cgsCmd is Cmd_finishDuel) {
										error.message = Strings.GetParticularString("Dialog message for network error", "DUEL COMPLETED. NEED TO SYNCHRONIZE WITH SERVER");
									} else if (cgsCmd is Cmd_finishMission) {
										error.message = Strings.GetParticularString("Dialog message for network error", "MISSION COMPLETED. NEED TO SYNCHRONIZE WITH SERVER");
									}
									// True only for finishDuel and finishMission commands, whose
									// messages come from the string table.
									error.localizedMessage = cgsCmd is Cmd_finishDuel || cgsCmd is Cmd_finishMission;
                                    error.message = "Actual CGS answer is unknown";
									error.canBeRetried = false;
									FinishWithError();
								}
								break;
							default:
								// Any flow value other than the three handled ones throws.
								throw new Exception("Unhandled state");
							}
						}
						else if (r.errorType == ErrorType.DUPLICATE_TRANSACTION_FAILURE) {
                            LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION DUPLICATE TRANSACTION FAILURE.");
                            error.failCode = OperationFailCode.ServerResponsedFail;
                            error.message = "Actual CGS answer is unknown";
							error.canBeRetried = true;
                            useResendOnStart = false;
							FinishWithError();
						}
						else if (r.errorType == ErrorType.DUPLICATE_TRANSACTION_WAITING) {
							if (dupWaitingSendAttempts < MAX_DUP_WAITING_SEND_ATTEMPTS)
							{                                
                                // Swaps in a delay-then-resend pipeline, so Terminate and the next
                                // AttemptSend still find and stop it through operationSequence.
                                // The delay is the configured RequestDuplicate timeout.
                                operationSequence = new ActionSequence(
                                    new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.RequestDuplicate)),
									new ActionCall(() => {
										// Counted when the delayed resend fires. With a limit of
										// 2, responses one and two are retried and response three
										// fails.
										dupWaitingSendAttempts++;
										AttemptSend();
									})
                                );
                                LoggerSingleton<GlobalLogger>.Info("ServerRequest. OPERATION SEQUENCE START AFTER DELAY 3 SECOND. dupWaitingSendAttempts = {0}.", dupWaitingSendAttempts);
							    operationSequence.Start(); 
							} else {
								// The flow decides the failure code. Directive keeps
								// useResendOnStart true so a retry resends, while the other flows
								// clear it.
								switch (cgsCmd.flow)
								{
								case CmdFlow.Directive:
									error.failCode = OperationFailCode.ServerResponseTimeout;
									error.canBeRetried = true;
									useResendOnStart = true;
									break;
								case CmdFlow.Question:
									error.failCode = OperationFailCode.ServerResponseTimeout;
									error.canBeRetried = true;
                                    useResendOnStart = false;
									break;
								case CmdFlow.Exchange:
									error.failCode = OperationFailCode.ServerExchangeLost;
									error.canBeRetried = true;
                                    useResendOnStart = false;
									break;
								default:
									// Any other flow leaves failCode as it was before this
									// response.
									break;
								}
								LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION FAIL. MORE MAX_DUP_WAITING_SEND_ATTEMPTS. ERROR = {0}.", error.failCode);
								FinishWithError();
							}
						}
						else if (error.telbetoErrCode == ErrorType.TIMEOUT) {
							if (timeoutSendAttempt < MAX_TIMEOUT_SEND_ATTEMPTS) {
								// Reconnects only when the connection has dropped. AttemptSend's
								// trigger then waits for it to come back.
								if (!Env.telbeto.IsConnectionEstablished())
								{
									Env.telbeto.ReConnect();
								}
								timeoutSendAttempt++;
                                LoggerSingleton<GlobalLogger>.Info("ServerRequest. OPERATION RETRY AFTER TIMEOUT. timeoutSendAttempt = {0}.", timeoutSendAttempt);
								AttemptSend();
							} else {
								error.failCode = OperationFailCode.TelbetoMessageError;
								error.canBeRetried = false;
                                LoggerSingleton<GlobalLogger>.Warn("ServerRequest. OPERATION FAIL. MORE MAX_TIMEOUT_SEND_ATTEMPTS. ERROR = {0}.", error.failCode);
								FinishWithError();
							}
						} else {
							error.failCode = OperationFailCode.TelbetoMessageError;
							error.telbetoErrCode = cgsCmd.telbetoCGSMessage.response.errorType;
							error.message = cgsCmd.telbetoCGSMessage.response.description;
                            LoggerSingleton<GlobalLogger>.Info("ServerRequest. TELBETO MESSAGE ERROR. ERROR CODE = {0}. RETRY ATTEMPT SEND.", error.telbetoErrCode);
                            AttemptSend();
                        }
					}
				)
			)));

            LoggerSingleton<GlobalLogger>.Info("ServerRequest. OPERATION SEQUENCE START.");
            operationSequence.Start();
		}

		public override void Terminate()
        {
            base.Terminate();            
            // Cancels the command and both sequences after the base operation has been terminated.
            TerminateOperation();
		}

        protected override void Release()
        {
            base.Release();
        }

        /// <summary>
        /// Removes the command from the queue, then reports the operation as succeeded instead of
        /// failed.
        /// </summary>
        public override void Close()
        {
            base.Close();
            Env.cgs.RemoveFromQueue(cgsCmd);
            FinishWithSucceed();
        }

        /// <summary>
        /// Stops the command, records that the analytics event finished, and stops both sequences.
        /// Null checks cover a Terminate that happens before Start.
        /// </summary>
        private void TerminateOperation()
		{
			cgsCmd.Terminate();
            NetworkAnalytics.Event.Finished(new NetworkAnalytics.EventData_ServerRequest(cgsCmd.GetName()));
            if (operationSequence != null)
			{
				operationSequence.Terminate();
			}
			if (timeoutSequence != null) {
				timeoutSequence.Terminate();
			}
		}

		/// <summary>
		/// Clears the running and problem flags before setting SUCCEEDED, and tells netflow before
		/// Finish. OnSucceed fires last, after the operation has finished.
		/// </summary>
		private void FinishWithSucceed()
		{
            LeaveModalMode();
			status.Reset(Operation.Status.EXECUTING);
			status.Reset(Operation.Status.SOLVING_PROBLEM);
			status.Set(Operation.Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);

            NetworkAnalytics.Event.Finished(new NetworkAnalytics.EventData_ServerRequest(cgsCmd.GetName()));

            Finish();
			LangUtils.InvokeEvent(OnSucceed);
		}

		private void FinishWithError()
		{
			LeaveModalMode();
            // LeaveModalMode has already run, so a terminated operation still removes its overlay
            // but reports nothing.
            if (actionState == ActionState.Terminated) return;

            // Stops the command and both sequences, so a failure also cancels the watchdog and any
            // delayed resend.
            TerminateOperation();
            
			status.Reset(Operation.Status.EXECUTING);
			status.Reset(Operation.Status.SOLVING_PROBLEM);
			status.Set(Operation.Status.FAILED);

            error.source = cgsCmd.GetType().Name;
			// The command printout is prepended, and the error chain, if there is one, goes in
			// front of that.
			error.printout = cgsCmd.GetPrintout() + error.printout;
            if (issuesChain.Count > 0)
            {
                error.printout = "ErrChain: " + LangUtils.JoinToString(issuesChain,
                                                                   (i) => i.ToString(), "->")
                               + " | " + error.printout;
            }

            // Any failure of a purchase-validation command is reported as
            // IAPPurchaseValidationFail, except an explicit rejection, which keeps its own code.
            if (cgsCmd is Cmd_validateIAP && error.failCode != OperationFailCode.IAPPurchaseValidationReject)
            {
                error.failCode = OperationFailCode.IAPPurchaseValidationFail;
            }

            Env.netflow.HandleOperationException(this, error);
            Finish();
		}

        public Cmd GetCGSRequest()
        {
            return this.cgsCmd;
        }
    }

	/// <summary>
	/// Fetches the environment config and treats most problems as success. Only maintenance and
	/// obsolete or deprecated client versions fail.
	/// </summary>
	public class StatusCheck : Operation
    {
		private OperationError error;
        private GameAction operationSequence;
        private GameAction timeoutSequence;

        public StatusCheck()
        {
			
        }

        public override string GetPrintout()
        {
            return base.GetPrintout();
        }

        public override void Start()
        {
            // Uses the analytics in-progress flag to skip overlapping checks. The skip is reported
            // as success without starting a new event.
            if (NetworkAnalytics.Event.InProgress(NetworkAnalytics.Event.Type.StatusCheck))
            {
                LoggerSingleton<GlobalLogger>.Warn("StatusCheck. OPERATION SKIPED (already in progress)");
                FinishWithSkip();
                return;
            }
            NetworkAnalytics.Event.Started(NetworkAnalytics.Event.Type.StatusCheck);

            base.Start();
            Reset();

            status.Set(Operation.Status.EXECUTING);

            // Waits one frame before entering modal mode and sending. The same real-time timeout
            // rule as ServerRequest then applies.
            timeoutSequence =
                new ActionSequence(
                    new ActionWait1Frame(),
                    new ActionCall(() => {
                        EnterModalMode(string.Empty);
                        AttemptOperation();
                    }),
				    new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.StatusCheck)),
				    new ActionCall(() => {
						// A check that is still running when the timer ends is recorded with
						// failCode OperationTimeout but reported as success.
						if (actionState == ActionState.Started) {
							error.failCode = OperationFailCode.OperationTimeout;
                            FinishWithSucceed();
						}
				    }
                )
            );

            timeoutSequence.Start();
        }

        private void Reset()
        {
            // Only the operation code is set. failCode and message are filled in by whichever
            // callback ends the check.
            error = new OperationError() { oppCode = OperationCode.StatusCheck };
        }

        public override void Retry()
        {
            base.Retry();
            Start();
        }

		private void AttemptOperation()
		{
			// The callbacks, in order, handle: a result, an obsolete client, a deprecated client,
			// a fourth case, and an exception. The last two both finish as success.
			operationSequence = new ActionSequence(
				new DCPGetEnvironment(EndPointData.GetConfigsUrl(Env.props), false, (DCPGetEnvironment.Result result)=> 
                {
                    // Maintenance blocks the client only when it cannot bypass maintenance. The
                    // server's maintenance text is then looked up as the error message.
                    if (result.maintenanceState.status == DCPGetEnvironment.Result.MaintenanceState.Status.ON &&
                        !DCPGetEnvironment.CanAvoidMaintenance())
                    {
                        Env.gameAnalytics.APP__MAINTENANCE();
                        LoggerSingleton<GlobalLogger>.Warn("StatusCheck. OPERATION FAIL. SERVER MAINTENANCE.");
                        error.failCode = OperationFailCode.ServerMaintenance;
                        error.message = Strings.GetParticularString("System message", result.maintenanceState.message);
                        FinishWithError();
                    }
                    else
                    {
                        // Reads the A/B-testing random id and casts it to int. The cast throws if
                        // the value under that key is not a boxed int.
                        int myRandomId = (int)Zenmetor.ABTesting.ABTesting.parameters["__RandomId"];
						int blocked = GetPVPThrottleBlockingPercentage(result);

						// PVP is locked when the id is below the blocking percentage. Example: id
						// 30 and 50 percent locks PVP, while id 70 does not.
						Env.pvpLockedByThrottle = myRandomId < blocked;

                        string message = string.Format("StatusCheck. Env.pvpLockedByThrottle = {0}, because ABRandomID = {1} and PVPBlockPercentage = {2}", Env.pvpLockedByThrottle, myRandomId, blocked);
                        if (Env.pvpLockedByThrottle) {
                            LoggerSingleton<GlobalLogger>.Warn(message);
                        } else {
                            LoggerSingleton<GlobalLogger>.Info(message);
                        }

                        // Clients that can bypass maintenance are never throttled, so this
                        // overrides the value just computed.
                        if (DCPGetEnvironment.CanAvoidMaintenance()) {
                            Env.pvpLockedByThrottle = false;
                            LoggerSingleton<GlobalLogger>.Warn("StatusCheck. Env.pvpLockedByThrottle = false (CanAvoidMaintenance)");
                        }

                        // Update operation timeouts
                        if (result.environmentState.timeouts != null) {
                            // Each server-supplied timeout replaces the local timeout for its
                            // operation code, and later operations read it through
                            // GetOperationTimeout.
                            foreach (KeyValuePair<OperationCode, int> pair in result.environmentState.timeouts) {
                                Env.netflow.SetOperationTimeout(pair.Key, pair.Value);
                            }
                        }

                        // Update retry count
                        if (result.environmentState.maxRetryCount != 0) {
                            // A zero count from the server leaves the watchdog's current retry
                            // limit unchanged.
                            Env.networkWatchdog.SetMaxRetryCount(result.environmentState.maxRetryCount);
                        }

                        // Update analytics state
                        if (Env.gameAnalytics != null) {
                            Env.gameAnalytics.UpdateAnalyticState(result);
                        }
						
						FinishWithSucceed();
                    }
				}, 
				()=> { LoggerSingleton<GlobalLogger>.Warn("StatusCheck. OPERATION FAIL. ON VERSION OBSOLETE."); error.failCode = OperationFailCode.DCPClientObsolete; FinishWithError(); },
				()=> { LoggerSingleton<GlobalLogger>.Warn("StatusCheck. OPERATION FAIL. ON VERSION DEPRECATED."); error.failCode = OperationFailCode.DCPClientDeprecated; FinishWithError(); },
				()=> { FinishWithSucceed(); },
				(exception)=> { FinishWithSucceed(); },
				operationStatus)
			);

            LoggerSingleton<GlobalLogger>.Info("StatusCheck. OPERATION SEQUENCE START.");
            operationSequence.Start();
		}

		/// <summary>
		/// Returns 0 when the field is null or does not parse as an integer, so a missing value
		/// never locks PVP.
		/// </summary>
		private static int GetPVPThrottleBlockingPercentage(DCPGetEnvironment.Result result)
		{
			int blocked = 0;
			if (result.maintenanceState.pvp_throttle_blocking_percentage != null) {
				try {
					// int.Parse throws on non-numeric text. The catch logs it and keeps blocked at
					// 0.
					blocked = int.Parse(result.maintenanceState.pvp_throttle_blocking_percentage);
				}
				catch (Exception) {
					LoggerSingleton<GlobalLogger>.Error(@"pvp_throttle_blocking_percentage == ""{0}"" cannot be converted to integer, assigning 0", result.maintenanceState.pvp_throttle_blocking_percentage);
				}
			}
			else {
				LoggerSingleton<GlobalLogger>.Warn(@"pvp_throttle_blocking_percentage == null, assigning 0");
			}

			return blocked;
		}

		protected override void Release()
        {
            base.Release();
        }

		/// <summary>
		/// Marks the analytics event as finished. This also clears the in-progress flag that Start
		/// checks.
		/// </summary>
		private void TerminateOperation() {
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.StatusCheck);
            if (operationSequence != null) {
				operationSequence.Terminate();
			}
			if (timeoutSequence != null) {
				timeoutSequence.Terminate();
			}
		}

		public override void Terminate()
        {
            base.Terminate();            
			TerminateOperation();
		}

        /// <summary>
        /// Reports success without marking the analytics event finished, because the check that is
        /// still running owns that event.
        /// </summary>
        private void FinishWithSkip()
        {
            LoggerSingleton<GlobalLogger>.Info("StatusCheck. OPERATION SKIPPED.");
            LeaveModalMode();

            if (actionState == ActionState.Terminated) return;

            status.Reset(Operation.Status.EXECUTING);
            status.Reset(Operation.Status.SOLVING_PROBLEM);
            status.Set(Operation.Status.SUCCEEDED);
            Env.netflow.HandleOperationSucceed(this);

            Finish();
            LangUtils.InvokeEvent(OnSucceed);
        }

		private void FinishWithSucceed()
		{
            LoggerSingleton<GlobalLogger>.Info("StatusCheck. OPERATION SUCCESS.");
            LeaveModalMode();

		    // Unlike the ServerRequest version, this returns early after termination, so a timer
		    // or callback firing after Terminate neither reports success nor raises OnSucceed.
		    if (actionState == ActionState.Terminated) return;

			status.Reset(Operation.Status.EXECUTING);
			status.Reset(Operation.Status.SOLVING_PROBLEM);
			status.Set(Operation.Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);

            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.StatusCheck);

            Finish();
			LangUtils.InvokeEvent(OnSucceed);
		}

		private void FinishWithError()
		{
            LeaveModalMode();

			if (actionState == ActionState.Terminated) return;

			// Stops both sequences before reporting, so the pending timeout cannot later report
			// success for a failed check.
			TerminateOperation();
            
			status.Reset(Operation.Status.EXECUTING);
			status.Reset(Operation.Status.SOLVING_PROBLEM);
			status.Set(Operation.Status.FAILED);

			Env.netflow.HandleOperationException(this, error);
			Finish();
		}
    }
}
