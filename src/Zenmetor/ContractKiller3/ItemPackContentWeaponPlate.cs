/*
 * Shows one weapon inside an item-pack card. Init looks up the weapon behind the store item and
 * fills in the icon, star rating, name and power. SetWidth lets the containing card resize the
 * plate during its layout pass.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ItemPackContentWeaponPlate : UIElement {
        public LabelLocalization NameLabel;
        public LabelLocalization PowerLabel;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;

        private UIWidget _widget;

        public static ItemPackContentWeaponPlate Create() {
            return UIElement.Create<ItemPackContentWeaponPlate>("GUI/Menu/Prefabs/Store/ItemPackContentWeaponPlate");
        }

        public override bool IsCached() {
            return false;
        }

        /// <summary>
        /// The store item's item id is resolved as a WeaponRef. The name comes from the store
        /// item's lid and the power from the weapon.
        /// </summary>
        public void Init(StoreItemRef storeItem) {
            var weapon = Env.play.reference.Get<WeaponRef>(storeItem.Get_item_id());

            Icon.Init(storeItem);
            StarsPlate.SetCount((EntityRef) weapon);

            NameLabel.nonLocalizedText = Strings.GetString(storeItem.Get_lid());
            PowerLabel.nonLocalizedText = weapon.power.ToString();
        }

        public void SetWidth(int width) {
            _widget.width = width;
        }

        private void Awake() {
            _widget = GetComponent<UIWidget>();
        }
    }
}
