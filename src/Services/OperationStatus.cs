/*
 * Two IOperationStatus implementations for an operation's modal state. One writes the assigned
 * text to the Unity log and does nothing on Create or Destroy. The other creates a
 * NetworkMessageDialog in Create and destroys it in Destroy, while ignoring any assigned text.
 */
namespace Services
{
    using Zenmetor.ContractKiller3;

    public class OperationStatusLogged : IOperationStatus
    {
        public OperationStatusLogged()
        {
        }

        public void Create()
        {
        }

        public void Destroy()
        {
        }

        public string text
        {
            set { UnityEngine.Debug.Log("OperationStatus.text = " + value); }
        }
    }


    public class OperationStatusDialog : IOperationStatus
    {
        private NetworkMessageDialog _dialog;

        public OperationStatusDialog()
        {
        }

        public void Create()
        {
            _dialog = NetworkMessageDialog.Create();
        }

        public void Destroy()
        {
            // _dialog is assigned only in Create, so Create must run before Destroy.
            _dialog.Destroy();
        }

        public string text
        {
            set 
            {
            }
        }
    }
}
