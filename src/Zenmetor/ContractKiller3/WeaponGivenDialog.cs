/*
 * Modal dialog announcing a granted weapon. Create fills the name and icon from the reference data
 * before Init. The accept button fires OnAccept and then destroys the dialog.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WeaponGivenDialog : ModalDialogContent
	{
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/WeaponGivenDialog";
		private const int BG_DEPTH = 5;

		public LabelLocalization WeaponName;
		public StoreItemIcon WeaponIcon;

		public event Action OnAccept;

		public static WeaponGivenDialog Create(string playerWeaponId)
		{
			var dialog = ModalDialog.CreateFrom(PREFAB_PATH) as WeaponGivenDialog;
			dialog.SetupWeaponName(playerWeaponId);
			dialog.SetupWeaponImage(playerWeaponId);
			dialog.Init();
			return dialog;
		}

		void OnDestroy()
		{
			// Subscribers are cleared when the object is destroyed, so the event holds no handlers
			// past the dialog's lifetime.
			OnAccept = null;
		}

		public void OnAcceptButtonPressed()
		{
			if (OnAccept != null)
			{
				OnAccept();
			}

			Destroy();
		}

		private void SetupWeaponName(string playerWeaponId)
		{
			var weaponRef = Env.play.reference.Get<PlayerWeaponRef>(playerWeaponId);
			WeaponName.nonLocalizedText = Strings.GetString(weaponRef.lid);
		}

		private void SetupWeaponImage(string playerWeaponId)
		{
			// The icon comes from the first store item whose item id equals the weapon id; the
			// assertion reports a weapon with no store item.
			var itemRef = Env.play.reference.GetAll<StoreItemRef>().Find(item => item.Get_item_id().Equals(playerWeaponId));
			Assertion.Check(itemRef != null, "Cannot find store item ref fot passed player weapon id = {0}", playerWeaponId);
			WeaponIcon.Init(itemRef);
		}
	}
}
