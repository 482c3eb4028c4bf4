/*
 * Shows a one-time offer for an item pack. SetOffer requires the offer's store item to be an
 * ItemPackRef. It creates a pack content plate under PackOffset and initialises it with a handler
 * that logs the analytics click and then closes the popup, which also reports the offer as closed
 * through the base class.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class OneTimeOfferDialogPack : OneTimeOfferDialogBase
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/OneTimeOfferDialogPack";

        public Transform PackOffset;

        //==================================================================================================================

        public static OneTimeOfferDialogPack Create(OneTimeOfferRef offer)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as OneTimeOfferDialogPack;
            dialog.SetOffer(offer);
            dialog.Init();
            return dialog;
        }

        protected override void SetOffer(OneTimeOfferRef offer)
        {
            base.SetOffer(offer);

            var item = Env.play.reference.Get<StoreItemRef>(offer.Get_store_item_id());
            var pack = item as ItemPackRef;
            Assertion.Check(pack != null);

            var plate = ItemPackContentPlate.Create();
            // Parenting the plate under PackOffset positions it inside the dialog's layout.
            plate.gameObject.PlaceUnder(PackOffset);
            plate.Init(pack, 900, () =>
            {
                Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(item);
                Destroy();
            });
        }
    }
}
