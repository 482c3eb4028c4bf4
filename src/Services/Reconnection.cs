/*
 * Runs up to three authentication attempts, waiting three real-time seconds after each failure,
 * and then invokes either the success or the failure callback before finishing. Each attempt is an
 * action sequence that authenticates, counts the attempt and branches on a flag set by the
 * authentication success callback.
 */
using System;

namespace Services
{
    class Reconnection : GameAction
    {
        public class Logger : LoggerSingleton<Reconnection.Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.Disconnection");
            }
        }

        /// <summary>
        /// The counter is compared with == after a single increment per attempt, so it reaches
        /// exactly 3 before the action gives up.
        /// </summary>
        const int MAX_AUTHENTICATION_ATTEMPTS   = 3;
        const int AUTHENTICATION_RETRY_WAIT_SEC = 3;

        #region Fields

        private Action  onReconnectionSuccess;
        private Action  onReconnectionFailed;

        /// <summary>
        /// Set only by the AuthenticationAttempt success callback and never reset.
        /// </summary>
        private bool authenticated; 
        private int attemptsCount;

        #endregion

        public Reconnection(Action onReconnectionSuccess, Action onReconnectionFailed, Action onTimeout)
        {
            this.onReconnectionSuccess  = onReconnectionSuccess;
            this.onReconnectionFailed   = onReconnectionFailed;
        }

        public override void Start()
        {
            Reconnection.Logger.Info("CK3 TELBETO: STARTING RE-CONNECTION FLOW.");

            Attempt();
        }

        /// <summary>
        /// Trace: the first failure makes the count 1; after the wait, 1 is not 3, so "Attempt#2"
        /// is logged and a new sequence starts. After the third failure the count is 3 and
        /// onReconnectionFailed fires.
        /// </summary>
        private void Attempt()
        {
            new ActionSequence (     
                new AuthenticationAttempt(
                () => { this.authenticated = true; }, null),

                new ActionCall(() =>
                               {
                                   attemptsCount++;
                               }),

                new ActionConditional(
                    () => authenticated,
                    new ActionCall(() =>
                    {
                        Reconnection.Logger.Info("CK3 TELBETO: SUCCESSED AUTHENTICATION FLOW.");
                        LangUtils.InvokeEvent(this.onReconnectionSuccess);
                        Finish();
                    }),

                    new ActionSequence (
                        new ActionDelayRealtimeSec(AUTHENTICATION_RETRY_WAIT_SEC),
                        new ActionCall(() =>
                                        {
                                            if (attemptsCount == MAX_AUTHENTICATION_ATTEMPTS)
                                            {
                                                Reconnection.Logger.Info("CK3 TELBETO: FAILED AUTHENTICATION FLOW.");

                                                LangUtils.InvokeEvent(this.onReconnectionFailed);

                                                Finish();
                                            }
                                            else
                                            {
                                                Reconnection.Logger.Info("CK3 TELBETO: RETRYING AUTHENTICATION ATTEMPT (Attempt#" + (attemptsCount + 1) + ").");
                                                Attempt();
                                            }
                                        })))

             ).Start();
        }

        // GameAction override
        protected override void Release()
        {
            base.Release();
        }
    }
}
