/*
 * Loads the brag dialog prefab, enables its brag input and stores a close callback. Pressing OK
 * submits the brag, runs the callback, then destroys the dialog.
 */
using UnityEngine;


namespace Zenmetor.ContractKiller3
{

    public class BragInputDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/BragInputDialog";

        public BragInput BragInput;

        private System.Action _onClose;

        public static BragInputDialog Create(System.Action onClose)
        {
            // The 'as' cast yields null if the prefab's content is of another type.
            var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as BragInputDialog;
            dlg.Init();
            dlg.BragInput.SetupBragInput(true);
            dlg._onClose = onClose;

            return dlg;
        }

        public void OnOKClicked()
        {
            BragInput.Submit();
			_onClose.InvokeEvent();
            Destroy();
        }
    }
}
