/*
 * Opens a standard OK dialog with the localized PVP-complete caption and body, and completes once
 * the dialog's close callback fires. The flag is reset before the dialog is created, so an earlier
 * close cannot count.
 */
namespace Zenmetor.ContractKiller3 {
    using Zenmetor.Localization;
    public class TutorialStep_WaitForDialog : TutorialStep {
        private bool _dialogClosed;
        public TutorialStep_WaitForDialog() {
        }
        protected override void OnStart() {
            _dialogClosed = false;
            StandardDialog.CreateOK(Strings.GetString("LID_TM_PVP_COMPLETE_CAPTION"), Strings.GetString("LID_TM_PVP_COMPLETE_BODY"), OnDialogClosed);
        }
        protected override void OnFinish() {
        }
        protected override bool IsComplete() {
            return _dialogClosed;
        }
        private void OnDialogClosed() {
            _dialogClosed = true;
        }
    }
}
