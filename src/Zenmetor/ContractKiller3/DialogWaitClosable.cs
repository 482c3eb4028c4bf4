/*
 * A wait modal the user can close, which runs a callback first. Its own static instance hides the
 * base one, so it is tracked apart from a plain DialogWait, and the HideModal call in OnClose
 * resolves to this class's version.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class DialogWaitClosable : DialogWait {
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/DialogWaitClosable";

		System.Action _onClose;
		static DialogWaitClosable _instance = null;

		public static void ShowModal(System.Action onClose) {
			if (_instance != null) {
				LoggerSingleton<AppLogger>.Warn("DialogWait was created already!");
				return;
			}
			_instance = ModalDialog.CreateFrom(RESOURCE_PATH) as DialogWaitClosable;
			Assertion.Check(_instance != null, "Cannot create DialogWait instance from {0}", RESOURCE_PATH);
			_instance.Init();
			// Set after Init; OnClose invokes it before the dialog is destroyed.
			_instance._onClose = onClose;
		}

		public static void HideModal() {
			if (_instance == null) {
				LoggerSingleton<AppLogger>.Warn("Calling Destroy() on not initialized DialogWaitClosable");
				return;
			}
			_instance.Destroy();
			_instance = null;
		}

		public void OnClose() {
			_onClose.InvokeEvent();
			HideModal();
		}
	}
}
