/*
 * Shows an inventory drone with its rotating model, power, stars, count, description and craft
 * ingredients, and offers equip, unequip and craft actions. Activation caches the drone and
 * subscribes to leaderboard updates, and deactivation undoes both. Each leaderboard update and
 * each user action calls Refresh, which rebuilds the buttons, ingredient plates and count from the
 * current rules and inventory.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using System;
using Zenmetor.Localization;
using System.Collections.Generic;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class StoreScreenContentDrone : StoreScreenContent, Message.ISubscriber,
        MessageLeaderboardsUpdated.ISubscriber
    {
        public LabelLocalization ItemName;
        public LabelLocalization PowerLabelLocalization;
        public UILabel PowerLabel;
        public GameObject EquipButton;
        public GameObject UnequipButton;
        public GameObject CraftButton;
        public LabelLocalization CraftButtonLabel;
        public Transform TopButtonPosition;
        public Transform BottomButtonPosition;
        public ItemStarsPlate Stars;
        public LabelLocalization CountLabel;
        public LabelLocalization DescriptionLabel;
        public UIGrid AllPartsContainer;
        public UIGrid NeededPartsContainer;

        private InventoryDroneRef _drone;
        /// <summary>
        /// Holds the ingredient plates from both grids so RemoveAllCraftParts can destroy them
        /// together.
        /// </summary>
        private List<CraftPartPlate> _plates = new List<CraftPartPlate>();

        public override bool IsForStoreItem(StoreItemRef storeItem)
        {
            return storeItem.item is InventoryDroneRef;
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            UpdateButtons();
            UpdateCraftParts();
            UpdateCount();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
            _drone = avs.item as InventoryDroneRef;

            // Without up-to-date bundle content the rotator is cleared, but it is still activated
            // below.
            if (IsBundleContentAvailable())
            {
                ModelRotator.Init(_drone.prefab_store);
            }
            else
            {
                ModelRotator.Clear();
            }
            ModelRotator.gameObject.SetActive(true);
            ItemName.nonLocalizedText = Env.play.GetLocalizedName(avs);
            UpdatePower();
            UpdateButtons();

            UpdateCraftParts();
            UpdateCount();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            GameMessenger.UnsubscribeFromAll(this);
            ModelRotator.Clear();
            RemoveAllCraftParts();
            _drone = null;
        }

        protected override void Awake()
        {
            base.Awake();
        }

        private void UpdatePower()
        {
            if (_drone != null)
            {
                int power = Env.play.GetShownPower(_drone);
                PowerLabelLocalization.nonLocalizedText = power.ToString();
                Stars.SetCount(_drone);
            }
        }

        /// <summary>
        /// Reads the drone's live inventory state. Equip and Unequip are mutually exclusive, and an
        /// equipped item with zero stock counts as not equipped. Equip stays visible but disabled
        /// when nothing is in stock. The craft button shows only for craftable items and is dimmed
        /// and unclickable without enough ingredients.
        /// </summary>
        private void UpdateButtons()
        {
            string inventoryId = _drone.id;
            InventoryData inventory = Env.play.rules.gameState.Inventory;

            bool onStock = inventory.GetCountableItemCount(inventoryId) > 0;
            bool isEquipped = inventory.IsItemEquipped(inventoryId) && onStock;
            bool crafted = Env.play.rules.CanBeCrafted(avs);
            bool enoughIngredients = crafted && Env.play.rules.IsEnoughIngredients(avs.craftRecipe);

            UnequipButton.SetActive(isEquipped);
            EquipButton.SetActive(!isEquipped);
            SetButtonEnabled(EquipButton, onStock);

            CraftButton.SetActive(crafted);
            int craftCount = avs.Get_amount();
            // A recipe yielding more than one appends the amount, so an amount of 3 gives the
            // localized craft text followed by " X3"; an amount of 1 adds nothing.
            CraftButtonLabel.nonLocalizedText = Strings.GetString("LID_CRAFT") + (craftCount > 1 ? " X" + craftCount : string.Empty);
            if (CraftButton.activeSelf)
            {
                CraftButton.GetComponent<UIWidget>().alpha = enoughIngredients ? 1.0f : 0.3f;
                CraftButton.collider.enabled = enoughIngredients;
            }

            DescriptionLabel.nonLocalizedText = Strings.GetString(avs.Get_lid_info());
        }

        /// <summary>
        /// Rebuilds the plates from scratch: for each recipe ingredient it adds a plain plate to
        /// the all-parts grid and a plate carrying the required amount to the needed-parts grid,
        /// then repositions both grids.
        /// </summary>
        public void UpdateCraftParts()
        {
            RemoveAllCraftParts();
            Reference reference = Env.play.reference;
            foreach (var ingredient in avs.craftRecipe.ingredients)
            {
                CraftPartRef partRef = reference.Get<CraftPartRef>(ingredient.craftPartId);

                CraftPartPlate allIngredientPlate = CraftPartPlate.Create();
                allIngredientPlate.gameObject.PlaceUnderAndApplyLayer(AllPartsContainer.transform);
                allIngredientPlate.Init(partRef);
                _plates.Add(allIngredientPlate);

                CraftPartPlate neededIngredientPlate = CraftPartPlate.Create();
                neededIngredientPlate.gameObject.PlaceUnderAndApplyLayer(NeededPartsContainer.transform);
                neededIngredientPlate.Init(partRef, ingredient.amount, true);
                _plates.Add(neededIngredientPlate);
            }
            AllPartsContainer.Reposition();
            NeededPartsContainer.Reposition();
        }

        private void RemoveAllCraftParts()
        {
            _plates.ForEach((p) => { p.Remove(); });
            _plates.Clear();
        }

        private void UpdateCount()
        {
            CountLabel.nonLocalizedText = ("X " + Env.play.rules.GetAmount(_drone.id));
        }

        /// <summary>
        /// After the equip attempt the panel refreshes itself and then notifies the owner through
        /// the refresh callback.
        /// </summary>
        protected override void OnEquipPressed()
        {
            EquipIfPossible();
            Refresh();
            OnRefreshInvoked();
        }

        public void OnUnequip()
        {
            Env.play.UnequipDrone(_drone.id);
            Refresh();
            OnRefreshInvoked();
        }

        private void EquipIfPossible()
        {
            if (Env.play.rules.CanItemBeEquipped(_drone.id))
            {
                Env.play.EquipItem(_drone.id);
            }
        }

        protected override void OnCraftPressed()
        {
            // Crafting needs a recipe and enough ingredients; the flame effect below runs either
            // way.
            if (avs.craftRecipe != null && Env.play.rules.IsEnoughIngredients(avs.craftRecipe))
            {
                Env.play.CraftItem(avs);
            }
            PlayFlameEffect(null);
        }

        public void OnLeaderboardsUpdated()
        {
            Refresh();
        }
    }
}
