/*
 * Shows a weapon that is marked as coming soon: its store model, when the bundle content is up to
 * date, and its localized name.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class StoreScreenContentComingSoon : StoreScreenContent
    {
        public UnityEngine.Transform IconContainer;
        public LabelLocalization Name;

        public override bool IsForStoreItem(StoreItemRef storeItem)
        {
            return storeItem.item is PlayerWeaponRef && storeItem.Get_coming_soon();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Old icons are cleared first, so a reused panel never keeps a previous model. When
            // the bundle is not ready, the container stays empty.
            IconContainer.DestroyChilds();
            if (IsBundleContentAvailable())
            {
                GameObject model = Utils.LoadAndInstantiate((avs.item as PlayerWeaponRef).prefab_store);
                model.PlaceUnder(IconContainer);
            }
            Name.nonLocalizedText = Env.play.GetLocalizedName(avs);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            IconContainer.DestroyChilds();
        }

        protected override void Awake()
        {
            base.Awake();
        }
    }
}
