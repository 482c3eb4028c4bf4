/*
 * Armor behaviour for the big store plate. Init shows the damage reduction and the remaining hits
 * and hides the countable amounts. Refresh shows the owned plate when the inventory holds this
 * armor, and Buy purchases the armor and then equips it.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BigItemPlateControllerArmor : BigItemPlate.IController
    {
        private BigItemPlate _plate;
        private StoreItemRef _item;

        public BigItemPlateControllerArmor(BigItemPlate plate)
        {
            _plate = plate;
        }

        public Transform IconOffset
        {
            get { return _plate.ArmorOffset; }
        }

        public void Init(StoreItemRef item)
        {
            _item = item;
            ArmorRef armor = Env.play.reference.Get<ArmorRef>(_item.Get_item_id());
            // The damage reduction is scaled by 100 for display, so 0.25 is shown as 25.
            _plate.ArmorDamage.nonLocalizedText = Strings.GetParticularStringFormat("Blue", "LID_ARMOR_DAMAGE", armor.damage_reduction*100);
            _plate.ArmorHits.nonLocalizedText = Strings.GetStringFormat("LID_ARMOR_HITS", Env.play.GetArmorRemainingHits(armor));
            _plate.ArmorGroup.SetActive(true);
            _plate.CountableAmounts.gameObject.SetActive(false);
        }

        public void Refresh()
        {
            _plate.OwnedPlate.SetActive(Env.play.rules.gameState.Inventory.HasArmor(_item.Get_item_id()));            
        }

        public void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
        {
            Env.play.BuyArmor(storeItem, currency, price, withConversion);
            // Buying equips the armor at once; BigItemPlate then refreshes the owned and equipped
            // states.
            Env.play.EquipItem(_item.Get_item_id());
        }
    }
}
