/*
 * Modal dialog that displays an amount of hard currency. Its single button runs the supplied
 * callback and then closes the dialog.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    public class HardCurrencyDialog : ModalDialogContent
    {

	private const string RESOURCE_PATH = "GUI/Common/Prefabs/HardCurrencyDialog";

        private Action _onNextTapped;

        public LabelLocalization HardCurrencyValue;

        public static HardCurrencyDialog Create(int hcAmount, Action onClose)
	    {

            var dialog = ModalDialog.CreateFrom( RESOURCE_PATH ) as HardCurrencyDialog;
            dialog._onNextTapped = onClose;
            dialog.HardCurrencyValue.nonLocalizedText = hcAmount.ToString();
            dialog.Init();
            return dialog;
	}

        public void OnNextTapped()
        {
            // The callback is invoked before Destroy.
            LangUtils.InvokeEvent(_onNextTapped);
            Destroy();
        }
    }
}
