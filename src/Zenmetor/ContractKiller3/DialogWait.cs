/*
 * Keeps at most one wait modal alive through a static instance. A second ShowModal only logs a
 * warning and keeps the first, and HideModal with nothing shown also just warns.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class DialogWait : ModalDialogContent {
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/DialogWait";

		static DialogWait _instance = null;

		public static void ShowModal() {
			if (_instance != null) {
				LoggerSingleton<AppLogger>.Warn("DialogWait was created already!");
				return;
			}
			_instance = ModalDialog.CreateFrom(RESOURCE_PATH) as DialogWait;
			Assertion.Check(_instance != null, "Cannot create DialogWait instance from {0}", RESOURCE_PATH);
			_instance.Init();
		}

		public static void HideModal() {
			if (_instance == null) {
				LoggerSingleton<AppLogger>.Warn("Calling Destroy() on not initialized DialogWait");
				return;
			}
			_instance.Destroy();
			_instance = null;
		}
	}
}
