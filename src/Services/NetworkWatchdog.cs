/*
 * Shows at most one network error dialog at a time and picks the action behind its button from the
 * dialog type. Once too many retries have been used, Retry and InvalidPrices errors become Restart
 * errors. _attemptsCount grows only when the retry action runs and goes back to zero only through
 * Reset. Each action clears _activeDialog, which lets the next error open a new dialog.
 */
using System;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Services
{
    public class NetworkWatchdog : Service
    {
        int _attemptsCount;
        NetworkErrorDialog _activeDialog;
        int _maxRetryCount = 2;

        public NetworkWatchdog()
        {
        }

        public void ErrorDispatch(NetworkErrorDesc description)
        {
            ErrorDispatch(description, null);
        }

        public void ErrorDispatch(NetworkErrorDesc description, System.Action specialAction)
        {
            // While a dialog is open, further errors are dropped.
            if (_activeDialog != null)
                return;

            if (description.dialogType == ErrorDialogType.Retry || description.dialogType == ErrorDialogType.InvalidPrices)
            {
                // With the default limit of 2, attempts 0 and 1 keep the original type, and at 2
                // the check 2 > 1 switches it to Restart.
                if (_attemptsCount > (_maxRetryCount - 1))
                {
                    GlobalLogger.Info("ERROR DIALOG. MORE THAN 2 RETRY. SET ERROR DIALOG TYPE TO RESTART.");
                    // This changes the caller's description object as well.
                    description.dialogType = ErrorDialogType.Restart;
                }
            }

            System.Action action = GetErrorResponceAction(description.dialogType, description.printoutUI);
            // A special action replaces the standard one. It only clears the active dialog and
            // then runs the caller's action, so retry counting and the netflow calls are skipped.
            if (specialAction != null)
            {
                action = () => { _activeDialog = null; };
                action += specialAction;
            }
            string dialogDescription = description.printoutUI;
            // The printout is passed to the dialog only when it is non-empty.
            if (string.IsNullOrEmpty(dialogDescription))
                _activeDialog = NetworkErrorDialog.Create(description.caption, description.message,
                                                          description.dialogType, description.errCode, action);
            else
                _activeDialog = NetworkErrorDialog.Create(description.caption, description.message,
                                                          description.dialogType, description.errCode, action,description.printoutUI);
        }

        public void Reset()
        {
            _attemptsCount = 0;
        }

        public void ClearDialogs()
        {
            if (_activeDialog != null)
            {
                _activeDialog.Destroy();
                _activeDialog = null;
            }
        }

        /// <summary>
        /// Zero or negative counts are ignored, and the limit stays as it was.
        /// </summary>
        public void SetMaxRetryCount(int count)
        {
            if (count > 0)
                _maxRetryCount = count;
        }

        /// <summary>
        /// Types not listed in the switch, including InvalidPrices, get restartAction. RetryOrClose
        /// gets the same retry action as Retry.
        /// </summary>
        System.Action GetErrorResponceAction(ErrorDialogType errorType, string printout)
        {
            System.Action retryAction = () => 
            {
                _activeDialog = null;
                GlobalLogger.Info("ERROR DIALOG ACTION. NETWORK OPERATION RETRY: " + printout);
                Env.netflow.Retry();
                // The count is raised after Retry returns, so the next error sees the attempt that
                // was just made.
                _attemptsCount++;
            };

            System.Action restartAction = () =>
                {
                    _activeDialog = null;
                    GlobalLogger.Info("ERROR DIALOG ACTION. CLIENT RESTARTED BY USER DUE TO ERROR IN OPERATION: " + printout);
                    Env.Restart();
                };

            System.Action closeAction = () =>
                {
                    _activeDialog = null;
                    GlobalLogger.Info("ERROR DIALOG ACTION. NETWORK OPERATION CLOSED BY USER: " + printout);
                    Env.netflow.Close();
                };

            System.Action updateAction = () => 
                {
                    _activeDialog = null;
                    GlobalLogger.Info("ERROR DIALOG ACTION. USER CHOSED TO UPDATE CLIENT: " + printout);
                    Application.OpenURL(ForcedUpdate.GetUpdateURL());
                };

            System.Action result = restartAction;

            switch (errorType)
            {
                case ErrorDialogType.Retry:
                    result = retryAction;
                    break;
                case ErrorDialogType.Restart:
                    result = restartAction;
                    break;
                case ErrorDialogType.RetryOrClose:
                    result = retryAction;
                    break;
                case ErrorDialogType.Close:
                    result = closeAction;
                    break;
                case ErrorDialogType.Update:
                    result = updateAction;
                    break;
            }
            return result;
        }
    }
}
