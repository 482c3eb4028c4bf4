/*
 * Creates modal message dialogs with one of three button groups. Create sets the texts and hides
 * every group. Each Create* variant then stores its callbacks and shows one group, and
 * CreateWithButton and CreateTwoButton also relabel buttons. Each tap handler invokes its callback
 * and then destroys the dialog. After the app resumes, Update keeps re-applying the exit-prompt
 * button labels while an exit dialog is on screen.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Standard dialog providing options: OK, [CANCEL], [YES], [NO].
    /// </summary>
    public class StandardDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/StandardDialog";

        public LabelLocalization Title;
        public LabelLocalization Message;

        public GameObject OkGroup;
        public GameObject OkCancelGroup;
        public GameObject YesNoGroup;

        [HideInInspector]
        public Action OnOk;
        [HideInInspector]
        public Action OnCancel;
        [HideInInspector]
        public Action OnYes;
        [HideInInspector]
        public Action OnNo;

        /// <summary>
        /// Static, so one resume sets it for every dialog instance. Nothing here resets it, so
        /// after the first resume the check in Update runs on every frame.
        /// </summary>
        private static bool _resumeCheck = false;

        public static StandardDialog Create(string title, string message)
        {
            var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as StandardDialog;
			dlg.Title.nonLocalizedText = title;
            dlg.Message.nonLocalizedText = message;

            dlg.OkGroup.SetActive(false);
            dlg.OkCancelGroup.SetActive(false);
            dlg.YesNoGroup.SetActive(false);

            dlg.Init();

            return dlg;
        }

        public static StandardDialog CreateOK(string title, string message, Action onOk = null)
        {
            var dlg = Create(title, message);

            dlg.OnOk = onOk;

            dlg.OkGroup.SetActive(true);
            dlg.OkCancelGroup.SetActive(false);
            dlg.YesNoGroup.SetActive(false);

            // The OK label is given LID_OK here; CreateWithButton overwrites it afterwards with
            // its own text id.
            dlg.OkGroup.GetComponentInChildren<LabelLocalization>().localizedText = new LocalizedString("LID_OK");

            return dlg;
        }

		// allow overriding the ok text just like we do for other buttons
		public static StandardDialog CreateWithButton(string title, string message, Action onButton, string buttonTextId)
		{
			var dlg = CreateOK(title, message, onButton);
			dlg.OkGroup.GetComponentInChildren<LabelLocalization>().localizedText = new LocalizedString(buttonTextId);
		
			return dlg;
		}
		
        public static StandardDialog CreateOKCancel(string title, string message, Action onOk, Action onCancel)
        {
            var dlg = Create(title, message);

            dlg.OnOk = onOk;
            dlg.OnCancel = onCancel;

            dlg.OkGroup.SetActive(false);
            dlg.OkCancelGroup.SetActive(true);
            dlg.YesNoGroup.SetActive(false);

            return dlg;
        }

        public static StandardDialog CreateYesNo(string title, string message, Action onYes, Action onNo = null)
        {
            var dlg = Create(title, message);

            dlg.OnYes = onYes;
            dlg.OnNo = onNo;

            dlg.OkGroup.SetActive(false);
            dlg.OkCancelGroup.SetActive(false);
            dlg.YesNoGroup.SetActive(true);

            return dlg;
        }

		// two buttons, but not always yes and no
        public static StandardDialog CreateTwoButton(string title, string message, Action onYes, Action onNo, string yesButtonText, string noButtonText)
        {
            var dlg = Create(title, message);

            dlg.OnYes = onYes;
            dlg.OnNo = onNo;

            dlg.OkGroup.SetActive(false);
            dlg.OkCancelGroup.SetActive(false);
            dlg.YesNoGroup.SetActive(true);

            // The buttons are found by name across the whole scene, not under this dialog, so the
            // first object named ButtonYes or ButtonNo gets the text.
            UILabel l = GameObject.Find("ButtonYes").GetComponentInChildren<UILabel>();
            if (l != null)
            {
                l.text = yesButtonText;
            }
            UILabel l2 = GameObject.Find("ButtonNo").GetComponentInChildren<UILabel>();
            if (l2 != null)
            {
                l2.text = noButtonText;
            }

            return dlg;
        }
		
        void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                _resumeCheck = true;
            }
        }

        void Update()
        {
            // Runs only after a resume, and only when a ButtonYes, a ButtonNo and a StandardDialog
            // clone all exist in the scene.
            if (_resumeCheck && GameObject.Find("ButtonYes") && GameObject.Find("ButtonNo") && GameObject.Find("StandardDialog(Clone)"))
            {
                StandardDialog std = GameObject.Find("StandardDialog(Clone)").GetComponent<StandardDialog>();

				// The labels are reset only when the dialog's title equals the exit prompt title
				// from AJavaTools, which falls back to "Exit Game".
				if (std.Title.label.text.Equals(AJavaTools.UI.GetString("exit_prompt_title","Exit Game")))
				{
	                UILabel l = GameObject.Find("ButtonYes").GetComponentInChildren<UILabel>();
	                if (l != null)
	                {
	                    l.text = AJavaTools.UI.GetString("exit_prompt_button_exit","Exit");
	                }
	
	                UILabel l2 = GameObject.Find("ButtonNo").GetComponentInChildren<UILabel>();
	                if (l2 != null)
	                {
	                    l2.text = AJavaTools.UI.GetString("exit_prompt_button_cancel","Cancel");
	                }
				}
                
            } 
        }

        /// <summary>
        /// Each tap handler invokes its callback before Destroy, and a null callback is allowed,
        /// e.g. the optional onNo.
        /// </summary>
        public void OnYesTapped()
        {
            LangUtils.InvokeEvent(OnYes);
            Destroy();
        }

        public void OnNoTapped()
        {
            LangUtils.InvokeEvent(OnNo);
            Destroy();
        }

        public void OnOKTapped()
        {
            LangUtils.InvokeEvent(OnOk);
            Destroy();
        }

        public void OnCancelTapped()
        {
            LangUtils.InvokeEvent(OnCancel);
            Destroy();
        }
    }
}
