/*
 * Runs one in-app purchase as a network operation. Start marks it executing and launches a timeout
 * sequence that first calls AttemptOperation, then waits the configured realtime timeout and fails
 * if the operation is still started. AttemptOperation waits for a server connection, opens the
 * store through Env.iaps, waits for the OPENED state and then buys the product. Store outcomes end
 * in FinishWithSucceed, which maps each result to its own callback, while store-opening failures
 * and the timeout go to FinishWithError. Both finishers close the store session with EndIAPs and
 * report to Env.netflow before Finish.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System.Linq;
using static Zenmetor.ContractKiller3.Utils;

namespace Services
{
    public class IAPPurchase : Operation
    {
        /// <summary>
        /// Outcomes that end the operation through FinishWithSucceed; each one selects which
        /// callback is raised.
        /// </summary>
        enum SuccessResult { Purchased, Canceled, DeniedByParentalControl, TransactionFailed }

        /// <summary>
        /// Recreated by Reset on every Start, so each attempt begins with an empty failure record.
        /// </summary>
        OperationError error;
        GameAction operationSequence;
        IAPRef iap;
        /// <summary>
        /// Kept from the store's error callback so that FinishWithSucceed can pass it to
        /// OnTransactionFailed.
        /// </summary>
        int iapErrorCode;

        /// <summary>
        /// Raised with the pending validation command after a successful buy, before OnSucceed
        /// fires.
        /// </summary>
        public Action<Cmd_validateIAP> OnValidationQueued;
		public Action OnCanceled;
		public Action<int> OnTransactionFailed;
		public Action OnDeniedByParentalControl;

        GameAction timeoutSequence;
        public IAPPurchase(IAPRef iap) : base()
        {
            this.iap = iap;
        }

        public override string GetPrintout()
        {
            return base.GetPrintout() + " | ProductID: " + iap.Get_product_id();
        }

        public override string GetDebugInfo()
        {
            return "IAPPurchase:" + iap.Get_product_id();
        }

        public override void Start()
        {
            NetworkAnalytics.Event.Started(NetworkAnalytics.Event.Type.IAPPurchase);
            base.Start();
            Reset();
			status.Set(Status.EXECUTING);

			// The delay starts after AttemptOperation has started the purchase sequence, so it
			// covers the whole purchase. The last step fails the operation only if actionState is
			// still Started.
			timeoutSequence = new ActionSequence(
				new ActionCall(() => { AttemptOperation(); }),
				new ActionDelayRealtimeSec(Env.netflow.GetOperationTimeout(OperationCode.IAPPurchase)),
                new ActionCall(()=>
               {
					if (actionState == ActionState.Started)
					{// timeout
						cfg.Log.Info("IAPPurchase. OPERATION TIMEOUT.");
						error.failCode = OperationFailCode.OperationTimeout;
						FinishWithError();
					}
                })
            );
            cfg.Log.Info("IAPPurchase. TIMEOUT SEQUENCE OPERATION START.");

            timeoutSequence.Start();  
        }

        void Reset()
        {
			error = new OperationError {oppCode = OperationCode.IAPPurchase};
        }

        /// <summary>
        /// Start rebuilds both sequences and a fresh error record.
        /// </summary>
        public override void Retry()
        {
            base.Retry();
            Start();
        }

        void AttemptOperation()
        {
            // Steps run in order: wait for a connection, open the store, wait until the store
            // reports OPENED, then buy. If opening fails, the validation-failure callback ends the
            // operation with an error.
            operationSequence = new ActionSequence(
                
                new ActionTrigger(() => { return Env.telbeto.IsConnectionEstablished(); }),
				new ActionCall(() => { Env.iaps.BeginIAPs(
					() => { /* OnIAPsOpened */},
					() => 
					{
						cfg.Log.Warn("IAPPurchase. OPERATION FAIL. IAPProductsValidationFail.");
						error.failCode = OperationFailCode.IAPProductsValidationFail;
						FinishWithError();
					}
				); }),

                new ActionTrigger(() => { return Env.iaps.iapsState == IAPs.IAPsState.OPENED; }),

				new ActionCall(() => 
				{

					Env.iaps.BuyIAP(iap,
					
					() => // OnSuccess
					{ 
                        // Takes the newest validateIAP command in the server queue for this
                        // product that is unsent or awaiting a response. When none matches,
                        // OnValidationQueued is skipped, but the purchase still finishes as
                        // Purchased.
                        Cmd_validateIAP vc = (Cmd_validateIAP)Env.cgs.GetQueue().LastOrDefault
                            ( cmd => cmd is Cmd_validateIAP 
                             && (cmd as Cmd_validateIAP).associatedProductId == iap.Get_product_id()
                             && ( cmd.state == CmdState.NotSent || cmd.state == CmdState.SentAndWaitingForResponse ));
                        
                        if( vc != null )
                            LangUtils.InvokeEvent(OnValidationQueued, vc);
                        
						cfg.Log.Info("IAPPurchase. OPERATION SUCCESS. PURCHASED.");
						FinishWithSucceed(SuccessResult.Purchased);
					},
					
					() => // canceled
					{ 
						cfg.Log.Warn("IAPPurchase. OPERATION SUCCESS. CANCELED.");
						FinishWithSucceed(SuccessResult.Canceled);
					},
					
					(int errCode, string errDesc) => 
					{
						iapErrorCode = errCode;

                        // The code treats store error code 4 as a parental-control denial, which
                        // finishes as a success with its own callback rather than as a transaction
                        // failure.
                        if (errCode == 4)
                        {
                            cfg.Log.Warn("IAPPurchase. OPERATION SUCCESS. DENIED BY PARENTAL CONTROL.");
                            FinishWithSucceed(SuccessResult.DeniedByParentalControl);
                        }
                        else
                        {
                            // Any other code stores the description and code as the message, for
                            // example "Declined(errCode 2)". The operation then finishes through
                            // the success path, so OnTransactionFailed receives iapErrorCode.
                            error.failCode = OperationFailCode.IAPTransactionFail;
                            error.message = errDesc + "(errCode " + errCode + ")";
                            cfg.Log.Warn("IAPPurchase. OPERATION SUCCESS. TRANSACTION FAILED.");
                            FinishWithSucceed(SuccessResult.TransactionFailed);
                        }
					}
					
					);

				})
			);
			
			cfg.Log.Info("IAPPurchase. OPERATION SEQUENCE START.");
			operationSequence.Start();

		}

        protected override void Release()
        {
            base.Release();
        }

        public override void Terminate()
        {
            base.Terminate();
            TerminateOperation();
        }

        /// <summary>
        /// Stops both sequences so that no later step or timeout check runs, then finishes as
        /// canceled.
        /// </summary>
        void TerminateOperation()
        {
            if(operationSequence != null)
				operationSequence.Terminate();
            if(timeoutSequence != null)
				timeoutSequence.Terminate();

			FinishWithSucceed(SuccessResult.Canceled);
        }

        public override void Close()
        {
            base.Close();
            cfg.Log.Info("IAPPurchase. OPERATION SUCCESS. CLOSE.");
            FinishWithSucceed(SuccessResult.Canceled);
        }

        /// <summary>
        /// The store session is closed before the status changes. The status moves to succeeded and
        /// netflow is told before Finish, and only after that is the callback for the result
        /// raised.
        /// </summary>
        void FinishWithSucceed(SuccessResult result)
		{
            Env.iaps.EndIAPs();
			    
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.IAPPurchase);
			Finish();
			
			switch(result)
			{
				case SuccessResult.Purchased:
					LangUtils.InvokeEvent(OnSucceed);
					break;
				case SuccessResult.Canceled:
					LangUtils.InvokeEvent(OnCanceled);
					break;
                case SuccessResult.DeniedByParentalControl:
                    LangUtils.InvokeEvent(OnDeniedByParentalControl);
					break;
				case SuccessResult.TransactionFailed:
					LangUtils.InvokeEvent(OnTransactionFailed, iapErrorCode);
					break;
			}
		}

        /// <summary>
        /// The product id becomes the error source, and netflow receives the failure record after
        /// the status is set to failed.
        /// </summary>
        void FinishWithError()
        {
            Env.iaps.EndIAPs();
            TerminateOperation();
			status.Reset(Status.EXECUTING);   
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.FAILED);
            error.source = iap.Get_product_id();
			Env.netflow.HandleOperationException(this, error);
            NetworkAnalytics.Event.Finished(NetworkAnalytics.Event.Type.IAPPurchase);
			Finish();
        }
    }
}
