/*
 * Place-range reward row for a weapon. After the base labels the places and connects scrolling, it
 * fills in the weapon's localized name and type, its shown power, the store item icon and the star
 * count.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventWeaponRewardPlate : PVPEventPlaceRewardPlate
    {
        public LabelLocalization NameLabel;
        public LabelLocalization TypeLabel;
        public LabelLocalization PowerLabel;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;

        public void Init(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo, UIScrollView scrollView)
        {
            Init(placeFrom, placeTo, scrollView);
            NameLabel.nonLocalizedText = Strings.GetString(weapon.lid);
            TypeLabel.nonLocalizedText = Strings.GetString(Env.play.GetWeaponTypeLid(weapon.type));
            PowerLabel.nonLocalizedText = Env.play.GetShownPower(weapon).ToString();
            Icon.Init(storeItem);
            StarsPlate.SetCount(weapon);
        }
    }
}
