/*
 * Countable-item behaviour for the big store plate. It shows the localized amounts text, hides the
 * armor group, keeps the owned plate hidden and buys through BuyCountable without equipping.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BigItemPlateControllerCountable : BigItemPlate.IController
    {
        private BigItemPlate _plate;

        public BigItemPlateControllerCountable(BigItemPlate plate)
        {
            _plate = plate;
        }

        public Transform IconOffset
        {
            get { return _plate.IconOffset; }
        }

        public void Init(StoreItemRef item)
        {
            _plate.CountableAmounts.nonLocalizedText = Strings.GetString(item.Get_lid_amounts());
            _plate.CountableAmounts.gameObject.SetActive(true);
            _plate.ArmorGroup.SetActive(false);
        }

        public void Refresh()
        {
            // The owned marker stays hidden for countable items, whatever the inventory holds.
            _plate.OwnedPlate.SetActive(false);
        }

        public void Buy(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
        {
            Env.play.BuyCountable(item, currency, price, withConversion);
        }
    }
}
