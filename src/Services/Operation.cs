/*
 * Base class for asynchronous game operations. It tracks a set of status flags, the UTC time the
 * operation started, and an optional modal status display. Start records the start time after the
 * base action starts, and GetTimeSinceStartMs measures elapsed time from it. Retry clears the
 * flags and sets the action state back to Created so the operation can run again. EnterModalMode
 * creates one status display on first use and then only updates its text; LeaveModalMode, which
 * Close calls, destroys it.
 */
namespace Services
{
    using System;
    using Zenmetor.ContractKiller3;
    using UnityEngine;
    using zenmetor.Telbeto;

    public class Operation : GameAction
    {
        /// <summary>
        /// Each value is a distinct power of two, so several states can be held in the wrapper at
        /// once.
        /// </summary>
        [Flags]
        public enum Status
        {
            EXECUTING = 1,
            SUCCEEDED = 2,
            SOLVING_PROBLEM = 4,
            FAILED = 8
        }

        public FlagsWrapper<Status> status = new FlagsWrapper<Status>();
        private System.DateTime timeStarted = default(System.DateTime);

        public System.Action OnSucceed;

        protected IOperationStatus operationStatus;

        public Operation()
        {
        }

        public virtual void Retry()
        {
            // Replacing the wrapper clears every flag at once, and resetting actionState to
            // Created lets the action be started again.
            status = new FlagsWrapper<Status>();
            actionState = ActionState.Created;
        }

        public virtual string GetPrintout()
        {
            return GetType().Name;
        }

        protected void EnterModalMode( string message )
        {
            // While the netflow has either of these exception flags set, no dialog is created and
            // no text is changed.
            if (Env.netflow.status.Has(Netflow.Status.DefferExceptionHandling) ||
                Env.netflow.status.Has(Netflow.Status.AutoResolverException))
            {
                return;
            }

            // The display is created once per operation; later calls reuse it and only change its
            // text until LeaveModalMode clears the field.
            if (operationStatus == null)
            {
                operationStatus = new OperationStatusDialog();
                operationStatus.Create();
            }

            operationStatus.text = message;
        }

        public virtual string GetDebugInfo()
        {
            return GetType().Name;
        }

        public virtual void Close()
        {
            LeaveModalMode();
        }

        protected void LeaveModalMode()
        {
            if (operationStatus != null)
            {
                operationStatus.Destroy();
                // Clearing the field lets a later EnterModalMode create a fresh display instead of
                // reusing a destroyed one.
                operationStatus = null;
            }
        }

        public override void Start()
        {
            base.Start();

            timeStarted = DateTime.UtcNow;
        }

        public int GetTimeSinceStartMs()
        {
            // Wall-clock time since Start, measured with DateTime.UtcNow and rounded to an int
            // number of milliseconds.
            return Mathf.RoundToInt((float) (DateTime.UtcNow - timeStarted).TotalMilliseconds);
        }
    }
}
