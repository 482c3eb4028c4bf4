/*
 * VIP reward row for a weapon. After the base sets the currency, obtained state and badge, it
 * picks the exclusive or regular layout and fills in the icon, the type-based selector, the name
 * and the stars. It keeps the store item and exclusive flag for the details dialog that
 * OnDetailsTapped opens.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UIPositionsSwitcher))]
    public class VIPEventWeaponRewardPlate : VIPEventRewardPlate
    {
        public StoreItemIcon Icon;
        public GameObject ExclusiveBadge;
        public BaseWeaponPlate IconSelector;
        public LabelLocalization NameLabel;
        public ItemStarsPlate StarsPlate;
        public UIDragScrollView DragScrollView;
        public LabelLocalization AdditionalLabel;

        StoreItemRef _storeItem;
        private bool _exclusive;
       
        public void Init(PlayerWeaponRef weapon, StoreItemRef storeItem, bool exclusive, bool obtained, string badgeLid, int hc, 
            UIScrollView scrollView)
        {
            Init(obtained, badgeLid, hc, scrollView);
            _storeItem = storeItem;
            _exclusive = exclusive;

            // Layout 1 is used for exclusive rewards and 0 otherwise.
            GetComponent<UIPositionsSwitcher>().SetPositionNumber(exclusive ? 1 : 0);

            DragScrollView.scrollView = scrollView;

            Icon.Init(_storeItem);
            IconSelector.Init(weapon.type);

            ExclusiveBadge.SetActive(exclusive);

            int amount = storeItem.Get_amount();
            // An amount above one adds a multiplier label, so 3 shows "X 3"; one or less leaves
            // the label empty.
            AdditionalLabel.nonLocalizedText = amount > 1 ? "X " + amount : string.Empty;
            NameLabel.nonLocalizedText = Strings.GetString(weapon.lid);
            StarsPlate.SetCount(weapon);
        }

        public void OnDetailsTapped()
        {
            VIPEventWeaponDetailsDialog.Create(_storeItem, _exclusive);
        }
    }
}
