/*
 * Runs one content-pipeline update as a network Operation and reports the outcome to netflow.
 * Start resets per-run state, then a frame later enters modal mode and launches the attempt, while
 * a realtime timer sized by netflow's timeout for DCPUpdate fails the run if the connection never
 * comes up. An attempt waits for the connection, sets authenticated, then runs DCPGetContent,
 * whose callbacks either store A/B ids and apply references or map each failure to a fail code.
 * Both finish paths leave modal mode and stop early if the action was already terminated; success
 * raises OnSucceed, failure cancels both sequences. Retry simply reruns Start.
 */
namespace Services {

	using System;
	using Zenmetor;
	using Zenmetor.Localization;
	using Zenmetor.ContractKiller3;
	using Zenmetor.DynamicContentPipeline;
	using UnityEngine;

	public class DCPUpdate: Operation {

		/// <summary>
		/// Cap on reconnect-and-retry rounds for "ARINV" exceptions; with 3, the counter goes 0, 1,
		/// 2 through retries and fails at 3, so the content request runs at most four times.
		/// </summary>
		int 						MAX_ARINV_RETRY_ATTEMPTS = 3;

		OperationError 				error;
		GameAction 					operationSequence;
		/// <summary>
		/// Set once the connection trigger passes; the timeout callback only fails the run while
		/// this is still false.
		/// </summary>
		bool 						authenticated = false;
		int							abTestingAttempts = 0;
		GameAction 					timeoutSequence;

		public override string GetPrintout() {
			return base.GetPrintout();
		}

		public override void Start () {

			NetworkAnalytics.Event.Started(NetworkAnalytics.Event.Type.DCPUpdate);

			base.Start();

			// Reset runs on every Start, so a Retry begins with a new error object and a zero
			// ARINV count.
			Reset();

			status.Set(Status.EXECUTING);

			// The timer sequence also launches the first attempt, so the timeout counts from the
			// moment the attempt starts, one frame after Start.
			timeoutSequence = new ActionSequence (
				new ActionWait1Frame(),
				new ActionCall(delegate() {
					EnterModalMode(string.Empty);
					AttemptOperation();
				}),
				new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.DCPUpdate)),
				new ActionCall(delegate() {
					// The state check keeps a run that has already finished or been terminated
					// from being failed a second time.
					if(!authenticated && actionState == ActionState.Started) {
						LoggerSingleton<GlobalLogger>.Warn("DCPUpdate. OPERATION TIMEOUT.");
						error.failCode = OperationFailCode.OperationTimeout;
						FinishWithError();
					}
				})
			);

			LoggerSingleton<GlobalLogger>.Info("DCPUpdate. TIMEOUT SEQUENCE OPERATION START.");
			timeoutSequence.Start();
		}

		void Reset() {
			authenticated = false;
			error = new OperationError();
			error.oppCode = OperationCode.DCPUpdate;
			abTestingAttempts = 0;
		}

		public override void Retry() {
			base.Retry();
			Start();
		}

		void AttemptOperation() {

			// Needed on the ARINV path, where AttemptOperation is re-entered from a callback of
			// the sequence it replaces.
			if(operationSequence != null) {
				operationSequence.Terminate();
			}

			operationSequence = new ActionSequence (
				new ActionCall(delegate() {
					operationStatus.text = Zenmetor.Localization.Strings.GetParticularString("Message when game tries to connect to server", "LID_AUTHENTICATING");
				}),
				new ActionTrigger(delegate() {
					return Env.telbeto.IsConnectionEstablished();
				}),
				new ActionCall(delegate() {
					authenticated = true;
				}),
				new DCPGetContent(
					delegate(DCPGetContent.Result result) {

						/*
						 * 	 Process AB testing
						 */
						if(result.ABTestingResolve != null) {

							// TryGetValue writes null to the out field on a miss, so each missing
							// key is overwritten with "Unresolved".
							if(!result.ABTestingResolve.TryGetValue("VariantId", out Env.ids.abTestingVariantID)) {
								Env.ids.abTestingVariantID = "Unresolved";
							}

							if(!result.ABTestingResolve.TryGetValue("referenceId", out Env.ids.abTestingReferenceID)) {
								Env.ids.abTestingReferenceID = "Unresolved";
							}

							if(!result.ABTestingResolve.TryGetValue("reference", out Env.ids.abTestingReferenceURL)) {
								Env.ids.abTestingReferenceURL = "Unresolved";
							}

							if(!result.ABTestingResolve.TryGetValue("reference_override", out Env.ids.abTestingReferenceOverrideURL)) {
								Env.ids.abTestingReferenceOverrideURL = "Unresolved";
							}
						}

						// Copied whether or not ABTestingResolve was present.
						Env.ab_group = result.ABTestingVairiantId;

						/*
						 * 	 Process DCP references
						 */
						Env.play.AssignReference(result.reference);
						// References are assigned and cached before overrides are initialised, and
						// refreshed only after both.
						Env.play.CacheAllReferences();
						if(result.reference_override != null) {
							Env.overrides.Init(result.reference_override, Env.OnOverrideChanged);
						}
						Env.play.RefreshAllReferences();

						LoggerSingleton<GlobalLogger>.Info("DCPUpdate. DCPGetContent. OPERATION SUCCESS.");
						FinishWithSucceed();
					},
					delegate() {
						LoggerSingleton<GlobalLogger>.Warn("DCPUpdate. DCPGetContent. OPERATION FAIL. ON VERSION OBSOLETE. " + error.printout);
						error.failCode = OperationFailCode.DCPClientObsolete;
						FinishWithError();
					},
					delegate() {
						LoggerSingleton<GlobalLogger>.Warn("DCPUpdate. DCPGetContent. OPERATION FAIL. ON VERSION DEPRICATED. " + error.printout);
						error.failCode = OperationFailCode.DCPClientDeprecated;
						FinishWithError();
					},
					delegate() {
						LoggerSingleton<GlobalLogger>.Warn("DCPUpdate. DCPGetContent. OPERATION FAIL. ON CONFIGS UPDATE FAILED. " + error.printout);
						error.failCode = OperationFailCode.DCPConfigsFailed;
						FinishWithError();
					},
					delegate(Exception exception) {
						// A retry does not call Reset, so authenticated stays true and the timeout
						// callback cannot fail the run during these rounds.
						if(exception.Message.AsAbbreviature() == "ARINV" && abTestingAttempts < MAX_ARINV_RETRY_ATTEMPTS) {
							LoggerSingleton<GlobalLogger>.Warn("DCPUpdate. DCPGetContent. OPERATION FAIL. ARINV. RETRY.");
							Env.telbeto.ReConnect();
							abTestingAttempts++;
							AttemptOperation();
						} else {
							LoggerSingleton<GlobalLogger>.Error("DCPUpdate. DCPGetContent. OPERATION FAIL. EXCEPTION {0}.", exception.Message);
							// Disk exhaustion gets its own code so netflow shows the free-space
							// dialog instead of the generic DCP one.
							if(exception is DiskOutOfFreeSpaceException) {
								error.failCode = OperationFailCode.DiskOutOfFreeSpace;
							} else {
								error.failCode = OperationFailCode.DCPFailed;	
							}
							error.message = exception.Message;
							// Overwrites the printout with the exception's stack trace.
							error.printout = "StackFrames: " + exception.StackTrace;
							FinishWithError();
						}
					},
					operationStatus
				)
			);
			LoggerSingleton<GlobalLogger>.Info("DCPUpdate. OPERATION SEQUENCE START.");
			operationSequence.Start();
		}

		protected override void Release() {
			base.Release();
		}

		void TerminateOperation() {

			NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.DCPUpdate);

			if(operationSequence != null) {
				operationSequence.Terminate();
			}

			if(timeoutSequence != null) {
				timeoutSequence.Terminate();
			}
		}

		public override void Terminate() {
			base.Terminate();
			TerminateOperation();
		}

		void FinishWithSucceed() {
			LeaveModalMode();
			// LeaveModalMode runs before this check, so modal mode is left even for a terminated
			// run.
			if(actionState == ActionState.Terminated) {
				return;
			}
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.SUCCEEDED); 
			Env.netflow.HandleOperationSucceed(this);
			// Success reports the analytics finish here; the error path gets it through
			// TerminateOperation.
			NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.DCPUpdate);
			Finish();
			LangUtils.InvokeEvent(OnSucceed);
		}

		void FinishWithError() {			
			LeaveModalMode();
			if(actionState == ActionState.Terminated) {
				return;
			}
			// Only the error path cancels the timer and content sequences before handing the error
			// to netflow.
			TerminateOperation();
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.FAILED); 
			error.canBeRetried = false; // dcp operation cannot be retried; player should restart the game
			Env.netflow.HandleOperationException(this, error);
			Finish();
		}
	}
}
