/*
 * Loads a scrollable cheat dialog and fills it with one button per cheat. Populate creates each
 * button under the table, sets its depth above the background, links it to the scroll view for
 * dragging and binds the cheat. Once every button is placed, the table is repositioned and
 * scrolling is reset. A Cheat holds only a text getter and an apply action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UniversalCheatsDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Cheats/Prefabs/UniversalCheatsDialog";

        public UITable UITable;
        public UIWidget Background;
        public UIScrollView ScrollView;

        /// <summary>
        /// Protected, so subclasses such as QualityCheatsDialog call it and supply the cheats.
        /// </summary>
        protected static UniversalCheatsDialog Create()
        {
            ModalDialogContent dlg = ModalDialog.CreateFrom(RESOURCE_PATH);
            dlg.Init();
            return dlg as UniversalCheatsDialog;
        }

        public void OnClosePressed()
        {
            Destroy();
        }

        public void Populate(IEnumerable<Cheat> cheats)
        {
            ScrollView.ResetPosition();
            foreach (Cheat cheat in cheats)
            {
                GameObject cheatGO = Utils.LoadAndInstantiate(UniversalCheatButton.RESOURCE_PATH);
                Utils.PlaceUnderAndApplyLayer(cheatGO, UITable.transform);

                NGUITools.AdjustDepth(cheatGO, Background.depth + 1);
                cheatGO.GetComponent<UIDragScrollView>().scrollView = ScrollView;

                var cheatButton = cheatGO.GetComponent<UniversalCheatButton>();
                cheatButton.Init(cheat);
            }
            UITable.Reposition();
            ScrollView.ResetPosition();
        }

        public class Cheat
        {
            public Func<string> GetText;
            public Action Apply;

            public Cheat(Func<string> text, Action apply)
            {
                this.GetText = text;
                this.Apply = apply;
            }
        }
    }
}
