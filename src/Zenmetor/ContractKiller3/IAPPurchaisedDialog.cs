/*
 * Shows a confirmation modal for a completed in-app purchase with the item's name and icon.
 * Currencies and countable items also show the purchased amount on the icon; other items show a
 * separate durables message instead.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class IAPPurchaisedDialog : ModalDialogContent {
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/IAPPurchaisedDialog";
		const int BG_DEPTH = 5; // we need to show item's icon above bg sprite

		public LabelLocalization Message;
		public StoreItemIcon Icon;
		public LabelLocalization Amount;

		public GameObject MessageForDurables;

		/// <summary>
		/// Coroutine that polls every frame until the rules exist and the game is both loaded and
		/// in the main menu, then builds the dialog.
		/// </summary>
		public static IEnumerator AndroidCreate(string storeItemId) {
			while (Env.play.rules == null || !(CustomAndroidUtils.isGameLoaded && CustomAndroidUtils.inMainMenu)) {
				yield return null;
			}

			Create(storeItemId);
		}

		public static IAPPurchaisedDialog Create(string storeItemId) {
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as IAPPurchaisedDialog;
			var result = Env.play.reference.Get<StoreItemRef>(storeItemId);
			var itemId = result.Get_item_id();
			var itemRef = Env.play.reference.Get<EntityRef>(itemId);
			// Upgrades are rejected by an assertion and no dialog is returned for them.
			if (itemRef is UpgradeRef) {
				Assertion.Fail("IAP purchaise of upgrades is not supported!");
				return null;
			}

			var name = Env.play.GetLocalizedName(result);
			dialog.Message.nonLocalizedText = Strings.GetStringFormat("LID_YOU_HAVE_PURCHASED", name);
			dialog.Icon.Init(result);

			var isCurrency = itemRef is CurrencyRef || itemRef is ICountableRef;
			if (isCurrency) {
				var widget = dialog.Icon.GetComponentInChildren<UIWidget>();
				if (widget != null) {
					Vector3 position = Vector3.zero;
					// The amount label is reparented to the icon widget and offset by half its
					// size; a 100x80 widget puts it at (50, -40).
					position.x += widget.width / 2;
					position.y -= widget.height / 2;
					dialog.Amount.transform.parent = widget.transform;
					dialog.Amount.transform.localPosition = position;
				}
				dialog.Amount.nonLocalizedText = result.Get_amount().ToString();
			}

			dialog.Amount.gameObject.SetActive(isCurrency);
			dialog.MessageForDurables.SetActive(!isCurrency);

			dialog.Init();
			return dialog;
		}
	}
}
