/*
 * Shows a title and a scrollable message with a single OK action. After the texts are set, the
 * message's BoxCollider is resized to match the label and the scroll panel is refreshed, so the
 * scroll area reflects the new text.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ScrollableDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/ScrollableDialog";

        public LabelLocalization Title;
        public LabelLocalization Message;
        public UIScrollView ScrollView;

        [HideInInspector]
        public Action OnOk;

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public static ScrollableDialog Create(string title, string message, Action onOk = null)
        {
            var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as ScrollableDialog;
			dlg.Title.nonLocalizedText = title;
            dlg.Message.nonLocalizedText = message;

            var lbl = dlg.Message.GetComponent<UILabel>();
            var bc = dlg.Message.GetComponent<BoxCollider>();
            // The collider takes the label's width and height. Its centre is moved down by half
            // the height, e.g. a 400-high label gets centre y = -200, covering 0 to -400 below the
            // label's origin.
            bc.size = new Vector3(lbl.width, lbl.height);
            Vector3 pos = bc.center;
            pos.y = -(lbl.height / 2f);
            bc.center = pos;
            
            dlg.ScrollView.panel.widgetsAreStatic = true; // must be done manualy to make Refresh work
            dlg.ScrollView.panel.Refresh();
            dlg.OnOk = onOk;

            dlg.Init();

            return dlg;
        }

        /// <summary>
        /// The callback runs before Destroy; it is optional, since a null onOk is allowed by
        /// Create.
        /// </summary>
        public void OnOKTapped()
        {
            LangUtils.InvokeEvent(OnOk);
            Destroy();
        }
    }
}
