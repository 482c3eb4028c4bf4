/*
 * Base plate for store items bought at a single price. RefreshSale picks the currency and price,
 * then fills the buy button in sale or regular form, or hides it when a subclass forbids purchase.
 * A button press goes through the purchase check, which calls Buy on success. Buy refreshes the
 * plate, plays the buy sound, sends the item-bought message and passes the conversion flag to the
 * caller's callback.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 {
    public class PurchasableItemPlate : BaseItemPlate {
        public StoreBuyButton ButtonBuy;

        public int Price { get; protected set; }
        public CountableItem.Type Currency { get; protected set; }

        private Action<bool> _onBuy;

        public void Init(StoreItemRef itemRef, int level, Action<bool> onBuy) {
            base.Init(itemRef, level);
            _onBuy = onBuy;
        }

        public void OnBuyButtonPressed() {
            Env.play.TryToBuy(Item, Currency, Price, true, Buy);
        }

        public override void RefreshSale() {
            base.RefreshSale();

            if (CanBePurchased) {
                // Currencies are tried in a fixed order, and a price of 0 means there is no price
                // in that currency. An item priced only in sc falls through both earlier checks.
                // If all three prices are 0, sc is kept with price 0.
                Currency = CountableItem.Type.tc;
                Price = Env.play.rules.GetPrice(Item, Currency);
                if (Price == 0) {
                    Currency = CountableItem.Type.hc;
                    Price = Env.play.rules.GetPrice(Item, Currency);
                    if (Price == 0) {
                        Currency = CountableItem.Type.sc;
                        Price = Env.play.rules.GetPrice(Item, Currency);
                    }
                }
                // The sale form shows the regular price next to the current one, looked up in the
                // same chosen currency.
                if (_isOnSale) {
                    var regularPrice = Env.play.rules.GetRegularPrice(Item, Currency);
                    ButtonBuy.InitSale(Currency, regularPrice, Price, 0, OnBuyButtonPressed);
                } else {
                    ButtonBuy.InitRegular(Currency, Price, 0, OnBuyButtonPressed);
                }
            }

            ButtonBuy.gameObject.SetActive(CanBePurchased);
        }

        /// <summary>
        /// Subclasses override this to hide the buy button and skip the price lookup.
        /// </summary>
        protected virtual bool CanBePurchased {
            get { return true; }
        }

        protected virtual void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion) {
            Refresh();
            UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
            GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));
            LangUtils.InvokeEvent(_onBuy, withConversion);
        }
    }
}
