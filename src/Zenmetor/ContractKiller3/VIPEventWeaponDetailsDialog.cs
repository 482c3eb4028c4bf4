/*
 * Modal dialog that shows the weapon behind a store item. Create loads the prefab and calls Init,
 * which fills in the icon, localized name, power, type plate and stars. It also toggles the
 * exclusive badge and then runs the base Init.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using ZenmetorStrings = Zenmetor.Localization.Strings;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventWeaponDetailsDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventWeaponDetailsDialog";
		
		public StoreItemIcon Icon;
		public LabelLocalization Name;
		public LabelLocalization Power;
		public ItemStarsPlate StarsPlate;
		public GameObject Exclusive;
		public BaseWeaponPlate WeaponPlate;

		public static VIPEventWeaponDetailsDialog Create(StoreItemRef storeItem, bool exclusive)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventWeaponDetailsDialog;
			dialog.Init(storeItem, exclusive);
			return dialog;
		}

		private void Init(StoreItemRef storeItem, bool exclusive)
		{
			Icon.Init(storeItem);
			// The name, power, type and stars all come from the weapon resolved from the store
			// item, not from the store item itself.
			var weaponRef = Env.play.GetRelatedWeapon(storeItem);
			Name.nonLocalizedText = ZenmetorStrings.GetString(weaponRef.lid);
			Power.nonLocalizedText = weaponRef.power.ToString();
			WeaponPlate.Init(weaponRef.type);
			StarsPlate.SetCount(weaponRef);
			Exclusive.SetActive(exclusive);

			// The base setup runs only after every widget has been filled.
			base.Init();
		}
	}
}
