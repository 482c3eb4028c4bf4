/*
 * Abstract store plate that adds an icon, power label and star rating to the base plate. Refresh
 * updates this content before running the base refresh. Subclasses can override UpdateContent to
 * change what is shown.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class StoreItemPlate : BaseItemPlate
    {
        public GameObject Power;
        public LabelLocalization PowerLabelLocalization;
        public UILabel PowerLabel;
        public Color PowerColor;
        public Color UpgradedPowerColor;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;

        public override bool IsCached()
        {
            return false;
        }

        public override void Init(StoreItemRef itemRef, int level)
        {
            base.Init(itemRef, level);

            Icon.Init(itemRef);
        }

        public override void Refresh()
        {
            UpdateContent();
            base.Refresh();
        }

        protected virtual void UpdateContent()
        {
            var itemId = Item.Get_item_id();
            var target = Env.play.reference.Get<EntityRef>(itemId);
            var targetPower = Env.play.GetShownPower(target);
            // Upgraded weapons get a separate power colour. Power is hidden when the shown value
            // is 0 or less.
            PowerLabel.color = Env.play.IsWeaponUpgraded(itemId) ? UpgradedPowerColor : PowerColor;
            PowerLabelLocalization.nonLocalizedText = targetPower.ToString();
            Power.SetActive(targetPower > 0);
            StarsPlate.SetCount(target);
        }
    }
}
