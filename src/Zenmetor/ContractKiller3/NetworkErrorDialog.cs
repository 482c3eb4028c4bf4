/*
 * Shows a network error with a title, a message and a set of buttons chosen by ErrorDialogType,
 * each tied to a callback. Create reports the error code to analytics, builds the dialog, enables
 * the buttons for the type, registers it and hides the loading screen at once. The retry, restart
 * and close handlers run the type's callback, then OnDestroy, then close the dialog. The update
 * handler leaves the dialog open.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class NetworkErrorDialog : ModalDialogContent {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/NetworkErrorDialog";

        public LabelLocalization Title;
        public LabelLocalization Message;
        public GameObject RetryButton;
        public GameObject RestartButton;
        public GameObject UpdateButton;
        public GameObject OkButton;
        public GameObject CloseButton;
        public GameObject DetailsButton;
        [HideInInspector]
        public Action OnRetry;
        [HideInInspector]
        public Action OnRestart;
        [HideInInspector]
        public Action OnClose;
        [HideInInspector]
        public Action OnUpdate;
        [HideInInspector]
        public Action OnDestroy;

        private string _details;

        public static NetworkErrorDialog Create(string title, string message, ErrorDialogType type, string errorCode,
            System.Action action) {
            Env.gameAnalytics.APP__NETWORK_ERROR(errorCode);
            NetworkErrorDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NetworkErrorDialog;
            // Only the buttons for the given type are enabled here; any others keep the state they
            // have in the prefab.
            switch (type) {
                case ErrorDialogType.RetryOrClose:
                    dialog.OnRetry = action;
                    dialog.RetryButton.SetActive(true);
                    // The close button gets no callback in this case, so tapping it only runs
                    // OnDestroy and closes the dialog.
                    dialog.CloseButton.SetActive(true);
                    break;
                case ErrorDialogType.Retry:
                    dialog.OnRetry = action;
                    dialog.RetryButton.SetActive(true);
                    break;
                case ErrorDialogType.Restart:
                    dialog.OnRestart = action;
                    dialog.RestartButton.SetActive(true);
                    break;
                case ErrorDialogType.Update:
                    dialog.OnUpdate = action;
                    dialog.UpdateButton.SetActive(true);
                    break;
                case ErrorDialogType.Close:
                    dialog.OnClose = action;
                    dialog.OkButton.SetActive(true);
                    break;
                // NoButtons assigns no callback and enables no button.
                case ErrorDialogType.NoButtons:
                    break;

            }

            // Title and message are shown as given, not looked up as localization ids.
            dialog.Title.nonLocalizedText = title;
            dialog.Message.nonLocalizedText = message;
            dialog.Init();
            LoadingScreen.HideImmediately();

            dialog.DetailsButton.SetActive(false);

            return dialog;
        }

        public static NetworkErrorDialog Create(string title, string message, ErrorDialogType type, string errorCode,
            Action action, string details) {
            NetworkErrorDialog dialog = Create(title, message, type, errorCode, action);
            return dialog;
        }

        /// <summary>
        /// The type callback runs first, then OnDestroy, and only then is the dialog removed, so
        /// both callbacks run while it is still open.
        /// </summary>
        public void OnRetryTapped() {
            if (OnRetry != null) {
                OnRetry();
            }
            if (OnDestroy != null) {
                OnDestroy();
            }
            Destroy();
        }

        public void OnRestartTapped() {
            if (OnRestart != null) {
                OnRestart();
            }
            if (OnDestroy != null) {
                OnDestroy();
            }
            Destroy();
        }

        public void OnCloseTapped() {
            if (OnClose != null) {
                OnClose();
            }
            if (OnDestroy != null) {
                OnDestroy();
            }
            Destroy();
        }

        /// <summary>
        /// Unlike the other handlers, this runs only OnUpdate and does not destroy the dialog, so
        /// it stays up after the tap.
        /// </summary>
        public void OnUpdateTapped() {
            if (OnUpdate != null)
                OnUpdate();
        }

        public void OnDetailsTapped() {
            ScrollableDialog.Create(Strings.GetString("ERROR DETAILS"), _details, null);
        }
    }
}
