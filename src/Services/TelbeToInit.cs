/*
 * Initializes the network session. Start waits one frame, enters modal mode and runs
 * AttemptOperation inside a timeout sequence that fails with OperationTimeout if actionState is
 * still Started when the configured delay ends. AttemptOperation fetches the environment with
 * DCPGetEnvironment. On success it checks the forced-update state and the maintenance and throttle
 * flags, applies per-operation timeouts and the retry count, then initializes and connects
 * Env.telbeto. The obsolete, deprecated, config-failure and exception callbacks each set a fail
 * code and end in FinishWithError. Both finishers leave modal mode and stop there when the
 * operation was already terminated.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using static Zenmetor.ContractKiller3.Utils;
using Zenmetor.DynamicContentPipeline;
using UnityEngine;

namespace Services
{
    public class TelbeToInit : Operation
    {
        OperationError error;
        GameAction operationSequence;
        /// <summary>
        /// Raised once the forced-update check passes, before the maintenance and throttle checks,
        /// which can still fail the operation.
        /// </summary>
        public Action<DCPGetEnvironment.Result> OnDCPGetEnvironmentSuccess;
        GameAction timeoutSequence;

        public TelbeToInit() { }

        public override string GetPrintout()
        {
            return base.GetPrintout();
        }

        public override void Start()
        {
            NetworkAnalytics.Event.Started(NetworkAnalytics.Event.Type.TelbeToInit);
            base.Start();
            Reset();
			status.Set(Status.EXECUTING);

			// The timeout value for OperationCode.TelbeToInit is read when Start builds this
			// sequence. Timeouts applied from an earlier environment result therefore affect later
			// starts.
			timeoutSequence = new ActionSequence(
                new ActionWait1Frame(),
				new ActionCall(() => 
				{ 
					EnterModalMode(string.Empty);
					AttemptOperation();
				}),
				new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.TelbeToInit)),
                new ActionCall(()=>
                {
					if (actionState == ActionState.Started)
					{// timeout
						cfg.Log.Warn("TelbeToInit. OPERATION TIMEOUT.");
                        error.failCode = OperationFailCode.OperationTimeout;
						FinishWithError();
					}
                })
            );
            cfg.Log.Info("TelbeToInit. TIMEOUT SEQUENCE OPERATION START.");
            timeoutSequence.Start();
        }

        /// <summary>
        /// Gives every Start a fresh failure record, so codes and messages from a previous attempt
        /// do not carry over.
        /// </summary>
        void Reset()
        {
			error = new OperationError {oppCode = OperationCode.TelbeToInit};
        }

        /// <summary>
        /// Start rebuilds both sequences and reads the timeout again.
        /// </summary>
        public override void Retry()
        {
            base.Retry();
            Start();
        }

		void AttemptOperation()
		{
			operationSequence = new ActionSequence(
                
                new ActionCall(() => { operationStatus.text = Zenmetor.Localization.Strings.GetParticularString("Message when game tries to initialize network", "LID_INITIALIZING"); }),

				new DCPGetEnvironment(EndPointData.GetConfigsUrl(Env.props), true,

                                      (DCPGetEnvironment.Result result) =>
				{
					// Unless the offline proxy flag is set, a result is accepted only if the
					// forced-update data was confirmed online. Otherwise the operation fails as
					// DCPFailed before any callback runs or any setting is applied.
					if( !Env.flags.Has(EnvFlags.UsesOfflineProxy) && !ForcedUpdate.IsConfirmedOnline() )
					{
						cfg.Log.Warn("TelbeToInit. OPERATION FAIL. FORCE UPDATE IS NOT CONFIRMED ONLINE.");
						error.failCode = OperationFailCode.DCPFailed;
						error.message = "Unable to load ForcedUpdate.xml";
						FinishWithError();
						return;
					}

					LangUtils.InvokeEvent(OnDCPGetEnvironmentSuccess, result);

					// Maintenance ON blocks startup unless CanAvoidMaintenance allows it. The
					// result's message is looked up as a localized string and passed on in the
					// error.
					if (result.maintenanceState.status == DCPGetEnvironment.Result.MaintenanceState.Status.ON 
					    && !DCPGetEnvironment.CanAvoidMaintenance())
					{
						Env.gameAnalytics.APP__MAINTENANCE();
						cfg.Log.Warn("TelbeToInit. OPERATION FAIL. SERVER MAINTENANCE.");
						error.failCode = OperationFailCode.ServerMaintenance;
						// show info
						error.message = Zenmetor.Localization.Strings.GetParticularString("System message", result.maintenanceState.message);
                        FinishWithError();
						return;
					}

					// Throttling blocks only players whose "TelbeTo.Registered" preference equals
					// the default passed to GetString, so a missing key counts as never
					// registered. Registered players continue past this check.
					if (result.maintenanceState.throttle == DCPGetEnvironment.Result.MaintenanceState.Throttle.ON 
					    && !DCPGetEnvironment.CanAvoidMaintenance())
					{
						// check if played once (on current or previous versions)
						string registeredOn = PlayerPrefs.GetString("TelbeTo.Registered", "");
						if (registeredOn == "")
						{
							// show info
							Env.gameAnalytics.APP__MAINTENANCE();
							error.failCode = OperationFailCode.ServerThrottle;
							error.message = Zenmetor.Localization.Strings.GetParticularString("System message", result.maintenanceState.throttleMessage);
                            FinishWithError();
							return;
						}
					}

					// The pvp lock flag is cleared only for clients allowed to bypass maintenance.
					// Otherwise it keeps its current value.
					if (DCPGetEnvironment.CanAvoidMaintenance())
					{
						Env.pvpLockedByThrottle = false;
					}

					// Each entry replaces the netflow timeout for its operation code. A null map
					// leaves all current values as they are.
					if (result.environmentState.timeouts != null)
					{
						foreach(KeyValuePair<OperationCode, int> pair in result.environmentState.timeouts)
						{
							Env.netflow.SetOperationTimeout(pair.Key, pair.Value);
						}
					}

					// The retry count, session ids and edge URL are applied before Connect. The
					// operation reports success right after Connect is called, without waiting for
					// the connection in this sequence.
					Env.networkWatchdog.SetMaxRetryCount(result.environmentState.maxRetryCount);
					Env.telbeto.Initialize(result.environmentState.cgsId, result.environmentState.gameId, TelbeToConfig.GetEdgeDistributorUrl());
                    Env.telbeto.Connect();


					cfg.Log.Info("TelbeToInit. OPERATION SUCCESS.");
					FinishWithSucceed();
				},
                                      () =>
                {
                    cfg.Log.Warn("TelbeToInit. OPERATION FAIL. ON VERSION OBSOLETE.");
                    error.failCode = OperationFailCode.DCPClientObsolete;
                    FinishWithError();

                },
                                      () =>
                {
                    cfg.Log.Warn("TelbeToInit. OPERATION FAIL. ON VERSION DEPRICATED.");
                    error.failCode = OperationFailCode.DCPClientDeprecated;
                    FinishWithError();

                },
                                      () =>
                {
                    cfg.Log.Warn("TelbeToInit. OPERATION FAIL. ON CONFIG UPDATE FAILED.");
                    error.failCode = OperationFailCode.DCPConfigsFailed;
                    FinishWithError();

                },
				                      (Exception exception) =>
				{
                    cfg.Log.Error("TelbeToInit. OPERATION FAIL. EXCEPTION {0}.", exception.Message);

                    // Out-of-disk exceptions get their own code, and every other exception counts
                    // as DCPFailed. The stack trace is kept in the printout.
                    if(exception is DiskOutOfFreeSpaceException)
                    {
                        error.failCode = OperationFailCode.DiskOutOfFreeSpace;
                    }
                    else
                    {
                        error.failCode = OperationFailCode.DCPFailed;
                    }
                    error.message = exception.Message;
                    error.printout = "StackFrames: " + exception.StackTrace;
					FinishWithError();

				}, operationStatus)

            );
			
            cfg.Log.Info("TelbeToInit. OPERATION SEQUENCE START.");
            operationSequence.Start();
		}

        protected override void Release()
        {
            base.Release();
        }

        /// <summary>
        /// Logs the finished analytics event. This is also how FinishWithError records the event,
        /// since it has no separate call for it.
        /// </summary>
        void TerminateOperation()
        {
			NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.TelbeToInit);
            if(operationSequence != null)
                operationSequence.Terminate();
            if(timeoutSequence != null)
                timeoutSequence.Terminate();
        }

        public override void Terminate()
        {
            base.Terminate();
            TerminateOperation();
        }

        /// <summary>
        /// Modal mode is left in every case. If Terminate already ran, nothing is reported, so
        /// netflow and OnSucceed see no result.
        /// </summary>
        void FinishWithSucceed()
        {
            LeaveModalMode();
            if (actionState == ActionState.Terminated)
                return;
            
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.TelbeToInit);
			Finish();
			LangUtils.InvokeEvent(OnSucceed);
        }

        /// <summary>
        /// Stops both sequences so the pending timeout check cannot fire later. The failure is
        /// marked not retryable before netflow receives it.
        /// </summary>
        void FinishWithError()
        {
            LeaveModalMode();
            if (actionState == ActionState.Terminated)
                return;
            
            TerminateOperation();
			status.Reset(Status.EXECUTING);   
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.FAILED);
			error.canBeRetried = false;
			Env.netflow.HandleOperationException(this, error);
			Finish();
        }
    }
}
