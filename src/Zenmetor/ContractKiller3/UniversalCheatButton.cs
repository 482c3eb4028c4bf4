/*
 * Shows one cheat as a button. The label shows the cheat's current text, or "EMPTY" when there is
 * no cheat. A tap applies the cheat and then refreshes the label so it shows the new value.
 */
using Zenmetor.Localization;
using UnityEngine;
namespace Zenmetor.ContractKiller3 {
	public class UniversalCheatButton : ModalDialogContent {
		public const string RESOURCE_PATH = "GUI/Cheats/Prefabs/UniversalCheatButton";
		public LabelLocalization Label;
		private UniversalCheatsDialog.Cheat _cheat;
		public void Init (UniversalCheatsDialog.Cheat cheat) {
			_cheat = cheat;
			Refresh ();
		}
		void Refresh () {
			Label.nonLocalizedText = _cheat != null ? _cheat.GetText.Invoke () : "EMPTY";
		}
		public void OnTapped () {
			if (_cheat != null) {
				_cheat.Apply.Invoke ();
			}
			Refresh ();
		}
	}
}
