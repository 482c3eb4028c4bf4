/*
 * Large store plate for one item. It picks an armor or a countable controller by category, and
 * that controller handles icon placement, the owned marker and purchases. Init(item) must run
 * before any Refresh, because Refresh calls the controller that Init builds. Buying goes through
 * Env.play.TryToBuy, whose callback buys, refreshes, plays a sound, sends MessageItemBought and
 * plays the buy animations.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
	public class BigItemPlate : BaseItemPlate, ButtonBuy.IReceiver, Message.ISubscriber, MessageItemEquipped.ISubscriber
    {
        public LabelLocalization Name;
        public Transform IconOffset;
	    public Transform ArmorOffset;
        public LabelLocalization CountableAmounts;
		public GameObject ArmorGroup;
        public GameObject OwnedPlate;
        public LabelLocalization ArmorDamage;
        public LabelLocalization ArmorHits;
        public GameObject EquipButton;
        public GameObject EquippedPlate;
        public ButtonBuy BuyButton;
        public StoreBuyButton BuyButtonSale;
        public UIAnimationAutoPlay BuyAnimations;

        private IController _controller;
	    private UIPositionsSwitcher _positionSwitcher;
	    private GameObject _icon;
	    private StoreItemRef _item;
		
		public static BigItemPlate Create()
		{
			return Create<BigItemPlate>("GUI/Menu/Prefabs/Store/BigItemPlate");
		}

        public void Init(StoreItemRef item)
		{
			_item = item;
            InitController();
            Name.nonLocalizedText = Strings.GetString(item.Get_lid());
            // A repeated Init destroys the previous large icon so icons do not pile up under the
            // offset.
            if (_icon != null)
            {
                Object.DestroyImmediate(_icon);
            }
            _icon = Utils.LoadAndInstantiate(item.Get_icon_large_path());
            Utils.PlaceUnder(_icon, _controller.IconOffset);
			// The base Init stores level -1 and runs Refresh, so the controller must already exist
			// at this point.
			Init(item, -1);
        }

        void Awake()
	    {
	        _positionSwitcher = GetComponent<UIPositionsSwitcher>();
	    }

	    protected override void Start()
		{
			base.Start();
			GameMessenger.Get<MessageItemEquipped>().Subscribe(this);

		}

		/// <summary>
		/// TryToBuy in OnBuyButtonPressed calls this method. The controller does the actual
		/// purchase before the plate refreshes and broadcasts the item id with the currency id.
		/// </summary>
		private void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
        {
            _controller.Buy(storeItem, currency, price, withConversion);
            Refresh();
            UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
            GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));
            if (BuyAnimations != null)
            {
                BuyAnimations.Play();
            }
        }

        public void OnBuyButtonPressed(CountableItem.Type currency, int price)
        {
            Env.play.TryToBuy(_item, currency, price, true, Buy);
        }

        public void OnEquip()
        {
            if(Env.play.rules.CanItemBeEquipped(_item.Get_item_id()))
            {
                Env.play.EquipItem(_item.Get_item_id());
            }
        }

        /// <summary>
        /// The armor category gets the armor controller, and every other category is treated as
        /// countable. The controller's Init decides which of the armor and countable groups is
        /// visible.
        /// </summary>
        private void InitController()
        {
            if (_item.Get_category_id() == Config.ARMOR_CATEGORY_ID)
            {
                _controller = new BigItemPlateControllerArmor(this);
            }
            else
            {
                _controller = new BigItemPlateControllerCountable(this);
            }
            _controller.Init(_item);
        }

        public void OnItemEquipped(string itemId)
        {
            Refresh();
        }

	    /// <summary>
	    /// The controller and equip state are refreshed first. base.Refresh then updates the badge
	    /// and, through the RefreshSale override, the buy buttons. The equip button shows only when
	    /// the item is owned and not equipped.
	    /// </summary>
	    public override void Refresh()
        {
            _controller.Refresh();
            string itemId = _item.Get_item_id();
            bool isUnlocked = Env.play.rules.gameState.Inventory.HasItem(itemId);
            bool isEquipped = Env.play.rules.gameState.Inventory.IsItemEquipped(itemId);
            EquipButton.SetActive(isUnlocked && !isEquipped);
            EquippedPlate.SetActive(isEquipped);
			base.Refresh();
        }

        public override void RefreshSale()
        {
            base.RefreshSale();
            RefreshBuyButtons();
        }

        private void RefreshBuyButtons()
        {
            bool isBuyable = Env.play.rules.CanBeBought(_item, false);
            if(isBuyable)
            {
                CountableItem.Type currency = CountableItem.Type.tc;
                int price = Env.play.rules.GetPrice(_item, CountableItem.Type.tc);
                // Currency falls back from tc to hc to sc. For example, a tc price of 0 and an hc
                // price of 50 gives hc 50; if both are 0, the sc price is used as it is.
                if (price == 0)
                {
                    int hardPrice = Env.play.rules.GetPrice(_item, CountableItem.Type.hc);
                    if (hardPrice > 0)
                    {
                        currency = CountableItem.Type.hc;
                        price = hardPrice;
                    }
                    else
                    {
                        currency = CountableItem.Type.sc;
                        price = Env.play.rules.GetPrice(_item, CountableItem.Type.sc);
                    }
                }

                // base.RefreshSale set _isOnSale just before this runs. The sale button shows the
                // regular price beside the current one and buys at the current price.
                if (_isOnSale)
                {
                    int regularPrice = Env.play.rules.GetRegularPrice(_item, currency);
                    BuyButtonSale.InitSale(currency, regularPrice, price, 0, () =>
                        {
                            OnBuyButtonPressed(currency, price);
                        });
                }
                else
                {
                    BuyButton.Init(currency, price, this);
                }
            }

            // Visibility is set even when the item can't be bought, which hides both buttons. The
            // position switcher uses layout 1 during a sale and 0 otherwise.
            BuyButton.gameObject.SetActive(isBuyable && !_isOnSale);
            BuyButtonSale.gameObject.SetActive(isBuyable && _isOnSale);
            _positionSwitcher.SetPositionNumber(_isOnSale ? 1 : 0);
        }

	    /// <summary>
	    /// Category-specific strategy. IconOffset tells Init where to place the large icon.
	    /// </summary>
	    public interface IController
        {
            void Init(StoreItemRef item);
            void Refresh();
            void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion);
            Transform IconOffset { get; }
        }
	}
}
