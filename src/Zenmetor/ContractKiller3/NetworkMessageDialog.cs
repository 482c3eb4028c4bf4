/*
 * Creates and registers a modal dialog from its prefab with no data or callbacks of its own;
 * closing it is left to callers through the base Destroy.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class NetworkMessageDialog : ModalDialogContent {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/NetworkMessageDialog";

        public static NetworkMessageDialog Create() {
            NetworkMessageDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NetworkMessageDialog;
            dialog.Init();
            return dialog;
        }
    } // class NetworkMessageDialog
} // namespace Zenmetor.ContractKiller3
