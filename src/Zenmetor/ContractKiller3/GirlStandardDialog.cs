/*
 * Builds a modal with a title, a text and up to two buttons; each button runs its action and then
 * destroys the dialog.
 */
using Zenmetor.Localization;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class GirlStandardDialog : ModalDialogContent {
		const string RESOURCE_PATH = "GUI/Common/Prefabs/GirlStandardDialog";

		public LabelLocalization Title;
		public LabelLocalization Text;
		public GameObject Button1;
		public LabelLocalization Button1Label;
		public GameObject Button2;
		public LabelLocalization Button2Label;
		public UIGrid ButtonGrid;

		System.Action _onButton1;
		System.Action _onButton2;

		public static GirlStandardDialog Create(string title, string text, string buttonText1, Action action1,
				string buttonText2, Action action2) {
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as GirlStandardDialog;
			dialog.Title.nonLocalizedText = title;
			dialog.Text.nonLocalizedText = text;
			// A button is shown only when it has an action. The grid is repositioned afterwards to
			// lay out the visible buttons, and Init runs last, once the content is set.
			dialog.Button1.SetActive(action1 != null);
			dialog.Button1Label.nonLocalizedText = buttonText1;
			dialog._onButton1 = action1;
			dialog.Button2.SetActive(action2 != null);
			dialog.Button2Label.nonLocalizedText = buttonText2;
			dialog._onButton2 = action2;
			dialog.ButtonGrid.Reposition();
			dialog.Init();
			return dialog;
		}

		public void OnButton1() {
			_onButton1.InvokeEvent();
			Destroy();
		}

		public void OnButton2() {
			_onButton2.InvokeEvent();
			Destroy();
		}

		public override void Destroy() {
			// The callbacks are dropped before the base teardown, so the dialog keeps no
			// references to them.
			_onButton1 = null;
			_onButton2 = null;
			base.Destroy();
		}
	}
}
