/*
 * Shows a one-time offer for a single store item, which is either a weapon or a countable
 * consumable. Create selects the layout position and trial badge, then calls SetOffer before Init.
 * SetOffer resolves the offer's store item and then its entity. That entity type decides which
 * purchase handler the price plate calls and which group of widgets (weapon or consumable) is
 * shown. Both handlers log the analytics click, buy through the play service, and close the popup.
 * Buying a weapon also either equips it or opens the store on it.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class OneTimeOfferDialogItem : OneTimeOfferDialogBase
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/OneTimeOfferDialogItem";

        public PurchasableItemPlate Plate;

        public StoreItemIcon Icon;
        public LabelLocalization Name;

        public GameObject Weapon;
        public LabelLocalization Power;
        public GameObject Consumable;
        public LabelLocalization Amount;

        public LabelLocalization Message;

        public GameObject Trial;

        public ItemStarsPlate StarsPlate;

        public UIPositionsSwitcher PositionsSwitcher;

        //==================================================================================================================

        public static OneTimeOfferDialogItem Create(OneTimeOfferRef offer, bool trial)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as OneTimeOfferDialogItem;
            // Trial offers use layout position 1, and all other offers use position 0.
            dialog.PositionsSwitcher.SetPositionNumber(trial ? 1 : 0);
            dialog.Trial.SetActive(trial);
            dialog.SetOffer(offer);
            dialog.Init();
            return dialog;
        }

        private void BuyWeapon(bool withConversion)
        {
            Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(this.Plate.Item);
            Env.play.BuyWeapon(Plate.Item, Plate.Currency, Plate.Price, withConversion);

            // Looks up the weapon after buying it, so its type can select a store category and its
            // asset pack status can be checked.
            var weapon = Env.play.reference.Get<PlayerWeaponRef>(Plate.Item.Get_item_id());
            Assertion.Check(weapon != null);
            var category = Env.play.GetStoreCategoryForWeaponType(weapon.type);
            Assertion.Check(category != null,
                "Can't find store category with weapons of type {0}!", weapon.type.ToString());

            // The weapon is equipped on the spot only when its asset pack is up to date and the
            // rules allow equipping it. Otherwise the store opens on the weapon's category with
            // the weapon selected.
            if (DLCDownloadManager.GetItemPackStatus(weapon) == DLC.AssetBundlePack.Status.UpToDate
                && Env.play.rules.CanItemBeEquipped(this.Plate.Item.Get_item_id()))
            {
                Env.play.EquipItem(weapon.id);
            }
            else
            {
                ScreensManager.Instance.SwitchTo<StoreScreen>(s=>
                {
                    (s as StoreScreen).Init(category.id);
                    (s as StoreScreen).Select(weapon.id);
                });
            }

            // Runs after the purchase call in both branches, so the popup closes and reports
            // itself closed whichever path was taken.
            Destroy();
        }

        private void BuyCountable(bool withConversion)
        {
            Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(Plate.Item);
            Env.play.BuyCountable(Plate.Item, Plate.Currency, Plate.Price, withConversion);
            Destroy();
        }

        protected override void SetOffer(OneTimeOfferRef offer)
        {
            base.SetOffer(offer);

            // Two lookups are needed: the offer points to a store item, and the store item points
            // to the entity that decides weapon or countable handling.
            var storeItem = Env.play.reference.Get<StoreItemRef>(offer.Get_store_item_id());
            var entity = Env.play.reference.Get<EntityRef>(storeItem.Get_item_id());
            
            Icon.Init(storeItem);
            Message.nonLocalizedText = Strings.GetString(offer.Get_lid());

            if (entity is PlayerWeaponRef)
            {
                Plate.Init(storeItem, -1, BuyWeapon);
                InitWeapon(entity as PlayerWeaponRef);
            }
            else if (entity is ICountableRef)
            {
                Plate.Init(storeItem, -1, BuyCountable);
                InitCountable(entity.id, storeItem.Get_lid());
            }
            else Assertion.Fail("Not implemented yet!");
        }

        private void InitWeapon(PlayerWeaponRef weapon)
        {
            Name.nonLocalizedText = Strings.GetString(weapon.lid);
            Power.nonLocalizedText = weapon.power.ToString();
            Weapon.SetActive(true);
            Consumable.SetActive(false);
            StarsPlate.SetCount(weapon);
        }

        private void InitCountable(string id, string lid)
        {
            Name.nonLocalizedText = Strings.GetString(lid);
            // The amount label shows how many of this item the player already owns in the
            // inventory.
            Amount.nonLocalizedText = Env.play.rules.gameState.Inventory.GetCountableItemCount(id).ToString();
            Consumable.SetActive(true);
            Weapon.SetActive(false);
        }
    }
}
