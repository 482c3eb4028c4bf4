/*
 * Shows unread defense log entries in a scrollable modal dialog, newest first and capped by a
 * limit from the play reference data. Init builds plates for Defense mails and collects
 * DefenseBrag mails to attach to them. It then lays out the plates and resets the scroll view. The
 * dialog closes itself when Env.isBattleLog becomes true.
 */
using System.Collections.Generic;
using System.Linq;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class NewBattleLogDialog : ModalDialogContent {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/NewBattleLogDialog";

        public UIScrollView UIScrollView;
        public UIGrid UIGrid;

        /// <summary>
        /// With the scale animation off, only the fade plays and ShowScaleAnimationFinished is
        /// never called for this dialog.
        /// </summary>
        public override bool IsScaleAnimationEnabled() {
            return false;
        }

        public static NewBattleLogDialog Create(IEnumerable<MailMessage> newMails) {
            NewBattleLogDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NewBattleLogDialog;
            dialog.Init(newMails);

            return dialog;
        }

        public void Init(IEnumerable<MailMessage> newMails) {
            base.Init();

            int num = RefUtils.GetInt(Env.play.reference, "max_battlelog_messages_count");
            List<MailMessage> mailMessageList = new List<MailMessage>();
            List<DefenseLogPlate> components = new List<DefenseLogPlate>();
            // Newest mails come first, so the older ones are dropped once the limit is hit. For
            // example, a limit of 2 with three unread Defense mails shows the two latest.
            foreach (MailMessage newMail in newMails.OrderByDescending(m => m.createDate)) {
                // A limit of zero or less shows nothing.
                if (num <= 0) {
                    break;
                }

                if (newMail.isRead) {
                    continue;
                }

                switch (newMail.subject) {
                    case "Defense":
                        DefenseLogPlate logPlate = DefenseLogPlate.Create(UIGrid.transform, newMail, null, null, UIScrollView);
                        logPlate.transform.localScale = Vector3.one * 0.75f;
                        --num;
                        components.Add(logPlate);
                        break;
                    // Brags do not count toward the limit, but the loop stops at the limit. Brags
                    // older than the last shown Defense mail are therefore not collected.
                    case "DefenseBrag":
                        mailMessageList.Add(newMail);
                        break;
                }
            }

            BattleLogPage.AddBragMessages(components, mailMessageList);
            BattleLogPage.RepositionLogPlates(components.Cast<BaseLogPlate>());
            UIGrid.enabled = false;
            UIScrollView.ResetPosition();
        }

        void Update() {
            if (Env.isBattleLog) {
                Destroy();
                // Cleared after closing so that one flag causes only one close.
                Env.isBattleLog = false;
            }
        }
    }
}
