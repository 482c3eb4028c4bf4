/*
 * Chapter entry in a cheat list: Init stores a chapter reference and a selection callback, Start
 * shows the chapter's episode string, and a tap passes the chapter id to the callback.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CheatsChapterButton : ModalDialogContent
    {
        public const string RESOURCE_PATH = "GUI/Cheats/Prefabs/CheatsChapterButton";

        public LabelLocalization LabelChapterName;

        private ChapterRef _chapterRef;
        private Action<string> _onSelect;

        /// <summary>
        /// Must run before Start and any tap, because both read _chapterRef without a null check.
        /// </summary>
        public void Init(ChapterRef chapterRef, Action<string> onSelect)
        {
            _chapterRef = chapterRef;
            _onSelect = onSelect;
        }

        public void OnTapped()
        {
            _onSelect.InvokeEvent(_chapterRef.id);
        }

        void Start()
        {
            LabelChapterName.nonLocalizedText = Strings.GetString(_chapterRef.lid_episode);
        }
    }
}
