/*
 * Store plate for a mystery box listing. Init lets the base plate set up first, then fills in the
 * name, info text and icon from the store item. Refresh adds nothing to the base behaviour.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class MysteryBoxItemPlate : BaseItemPlate {
        public LabelLocalization NameLabel;
        public LabelLocalization InfoLabel;
        public StoreItemIcon Icon;

        public static MysteryBoxItemPlate Create() {
            return UIElement.Create<MysteryBoxItemPlate>("GUI/Menu/Prefabs/Store/MysteryBoxItemPlate");
        }

        public override bool IsCached() {
            return false;
        }

        public override void Init(StoreItemRef itemRef, int level) {
            base.Init(itemRef, level);

            NameLabel.nonLocalizedText = Strings.GetString(itemRef.Get_lid());
            InfoLabel.nonLocalizedText = Strings.GetString(itemRef.Get_lid_info());
            Icon.Init(itemRef);
        }

        public override void Refresh()
        {
            base.Refresh();
        }
    }
}
