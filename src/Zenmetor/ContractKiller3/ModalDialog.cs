/*
 * Wraps a dialog content prefab in a new GameObject that has its own UIPanel, and forwards show,
 * hide and animation requests. CreateFrom builds the wrapper, instantiates the content and links
 * the two through SetContent. Show and Hide hand the wrapper to Singleton.Instance.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ModalDialog : MonoBehaviour {
        public enum BackgroundType {
            Default,
            Shadow,
            Blur
        }

        ModalDialogContent _content;

        public static ModalDialogContent CreateFrom(string contentPath) {
            return CreateFrom(contentPath, BackgroundType.Default);
        }

        public static ModalDialogContent CreateFrom(string contentPath, BackgroundType bgType) {
            GameObject dialogGo = new GameObject("ModalDialog");
            dialogGo.AddComponent<UIPanel>();
            ModalDialog dialog = dialogGo.AddComponent<ModalDialog>();

            GameObject contentGo = Utils.LoadAndInstantiate(contentPath);
            // The content prefab must carry a ModalDialogContent component; otherwise content is
            // null and SetContent fails when it sets Parent.
            ModalDialogContent content = contentGo.GetComponent<ModalDialogContent>();

            dialog.BGType = bgType;
            dialog.SetContent(content);
            return content;
        }

        public BackgroundType BGType { get; private set; }

        public void Show() {
            Singleton.Instance.ShowDialog(this);
        }

        public void Hide() {
            Singleton.Instance.HideDialog(this);
        }

        public void Destroy() {
            UnityEngine.Object.Destroy(gameObject);
        }

        public void PlayShowAnimations() {
            _content.PlayShowAnimations();
        }

        private void SetContent(ModalDialogContent content) {
            // Each wrapper holds one content for its lifetime; a second call trips this assertion.
            Assertion.Check(_content == null, "Dialog content has already been inited!");
            _content = content;
            _content.Parent = this;
            Utils.PlaceUnderAndApplyLayer(_content.gameObject, transform);
        }

    }
}
