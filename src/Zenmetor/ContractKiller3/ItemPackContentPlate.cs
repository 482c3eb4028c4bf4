/*
 * Builds one item-pack card for the store. Init resolves every store item in the pack, puts weapon
 * entries into one grid and countable entries into another, then sizes both rows to the card
 * width. A buy button created in Init sends presses through OnBuy to the purchase check, whose
 * success callback Buy applies the purchase and plays the buy animation. When that animation ends,
 * OnBuyComplete shows the confirmation dialog and invokes the caller's callback. The UIWidget
 * cached in Awake must exist before Init sets the width.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ItemPackContentPlate : BaseItemPlate
    {
        public LabelLocalization NameLabel;
        public GameObject NameGlow;

        public UIGrid WeaponsGrid;
        public UIGrid CountablesGrid;

        /// <summary>
        /// Horizontal gap per plate in each grid. Resize subtracts one margin per plate from the
        /// usable width and adds it back into the grid cell width.
        /// </summary>
        public int WeaponPlatesMargin = 50;
        public int CountablesPlatesMargin = 50;
        /// <summary>
        /// Space kept free on each side of the card; Resize subtracts it twice.
        /// </summary>
        public int SideMargin = 100;

        public Transform BuyButtonOffset;

        public UISprite Border;
        public Color BorderBlueColor;

        public UIAnimationAutoPlay BuyAnimation;

        private ItemPackRef _itemPackRef;
        private UIWidget _widget;
        /// <summary>
        /// Caller's callback, invoked from OnBuyComplete after the buy animation has finished.
        /// </summary>
        private Action _onBuy;

        private List<ItemPackContentWeaponPlate> _weaponPlates = new List<ItemPackContentWeaponPlate>();
        private List<ItemPackContentCountablePlate> _countablesPlates = new List<ItemPackContentCountablePlate>();

        private StoreBuyButton _buyButton;

        public static ItemPackContentPlate Create()
        {
            return UIElement.Create<ItemPackContentPlate>("GUI/Menu/Prefabs/Store/ItemPackContentPlate");
        }

        public override bool IsCached()
        {
            return false;
        }

        public void Init(ItemPackRef itemPackRef, int width, Action onBuy)
        {
            base.Init(itemPackRef, -1);

            _itemPackRef = itemPackRef;
            _widget.width = width;
            _onBuy = onBuy;

            NameLabel.nonLocalizedText = Strings.GetString(_itemPackRef.Get_lid());

            foreach (var itemId in _itemPackRef.store_item_ids)
            {
                var storeItemRef = Env.play.reference.Get<StoreItemRef>(itemId);
                var itemRef = Env.play.reference.Get<EntityRef>(storeItemRef.Get_item_id());
                // The weapon test comes first, so an entity that is both a player weapon and
                // countable lands in the weapons grid. Entities of neither kind get no plate.
                if (itemRef is PlayerWeaponRef)
                    AddWeaponPlate(storeItemRef, itemRef as WeaponRef);
                else if (itemRef is ICountableRef)
                    AddCountablePlate(storeItemRef, itemRef as ICountableRef);
            }

            // Resize runs last so both grids are laid out with their final plate counts.
            _buyButton = StoreBuyButton.CreateButton(this._itemPackRef, BuyButtonOffset, OnBuy);

            Resize();
        }

        /// <summary>
        /// Switches the card to its plain look: no name glow, no label gradient and the blue border
        /// colour. The offer dialog uses this for its second pack.
        /// </summary>
        public void TurnOffHighlight()
        {
            NameGlow.gameObject.SetActive(false);
            NameLabel.gameObject.GetComponent<UILabel>().applyGradient = false;
            Border.color = BorderBlueColor;
        }

        private void AddWeaponPlate(StoreItemRef storeItem, WeaponRef weaponRef)
        {
            var plateGo = ItemPackContentWeaponPlate.Create();
            Utils.PlaceUnder(plateGo.gameObject, WeaponsGrid.transform);
            plateGo.Init(storeItem);
            _weaponPlates.Add(plateGo);
            var animation = plateGo.gameObject.AddComponent<UIAnimationScaleAbsolute>();
            // The third argument grows by 0.1 for each plate already added, so three weapons get
            // 0.1, 0.2 and 0.3 and scale in one after another.
            animation.Setup(1, 0.001f, _weaponPlates.Count * 0.1f, 0.2f, Interpolators.EasingType.CircularOut);
        }

        private void AddCountablePlate(StoreItemRef storeItem, ICountableRef countableRef)
        {
            var plateGo = ItemPackContentCountablePlate.Create();
            Utils.PlaceUnder(plateGo.gameObject, CountablesGrid.transform);
            plateGo.Init(storeItem);
            _countablesPlates.Add(plateGo);
            var animation = plateGo.gameObject.AddComponent<UIAnimationScaleAbsolute>();
            // Countables use the same step plus 0.3, so the first countable gets 0.4 and follows
            // the weapon row.
            animation.Setup(1, 0.001f, _countablesPlates.Count * 0.1f + 0.3f, 0.2f, Interpolators.EasingType.CircularOut);
        }

        private void Resize()
        {
            var weaponsCount = _weaponPlates.Count;
            // The usable width is the card width minus both side margins minus one margin per
            // plate, shared evenly. For example, width 900, side margin 100 and three weapons with
            // margin 50 give (900 - 200 - 150) / 3 = 183 after truncation, and a cell width of
            // 233.
            var weaponItemWidth = (int)((_widget.width - SideMargin * 2 - weaponsCount * WeaponPlatesMargin) / (float)weaponsCount);
            _weaponPlates.ForEach(p => p.SetWidth(weaponItemWidth));
            WeaponsGrid.cellWidth = weaponItemWidth + WeaponPlatesMargin;
            WeaponsGrid.Reposition();

            var countablesCount = _countablesPlates.Count;
            // The countables row uses the same formula with its own count and margin, so the two
            // rows are sized independently.
            var countablesItemWidth = (int)((_widget.width - SideMargin * 2 - countablesCount * CountablesPlatesMargin) / (float)countablesCount);
            _countablesPlates.ForEach(p => p.SetWidth(countablesItemWidth));
            CountablesGrid.cellWidth = countablesItemWidth + CountablesPlatesMargin;
            CountablesGrid.Reposition();
        }

        private void OnBuy(CountableItem.Type currency, int price)
        {
            // Buy is passed as the success callback, so nothing is charged or shown until the
            // purchase check accepts.
            Env.play.TryToBuy(this._itemPackRef, currency, price, true, Buy);
        }

        private void Buy(StoreItemRef itemPack, CountableItem.Type currency, int price, bool withConversion)
        {
            // Uses the stored pack rather than the callback's item argument.
            Env.play.BuyItemPack(_itemPackRef, currency, price, withConversion);
            GameMessenger.Get<MessageItemBought>().Send(_itemPackRef.id, CountableItem.id(currency));
            // Hides the button while the buy animation plays.
            _buyButton.gameObject.SetActive(false);
            // Rescan collects the animations currently under BuyAnimation before the longest one
            // is picked.
            BuyAnimation.Rescan();

            var longestAnimation = BuyAnimation.collectedAnimations.GetLongest();
            // Completion is tied to the longest animation so the dialog appears after all of them
            // end. When there is none, OnBuyComplete runs at once, before Play.
            if (longestAnimation != null)
            {
                longestAnimation.onFinish = OnBuyComplete;
            }
            else
            {
                OnBuyComplete();
            }

            BuyAnimation.Play();
        }

        private void OnBuyComplete()
        {
            var title = Strings.GetString("LID_AFTER_BUYING_ITEM_PACK_TITLE");
            var prefix = Strings.GetString("LID_AFTER_BUYING_ITEM_PACK_TEXT");
            var dialog = StoryDialog.Create(title, prefix);

            // In the limited-time offer dialog this callback destroys the dialog.
            LangUtils.InvokeEvent(_onBuy);
        }

        /// <summary>
        /// Caches the widget whose width Init sets and Resize reads.
        /// </summary>
        private void Awake()
        {
            _widget = GetComponent<UIWidget>();
        }
    }
}
