/*
 * Drives one panel of a store screen that shows a single store item. An owner calls Init with the
 * item, its asset bundle status and two callbacks; the panel turns on through OnActivate only when
 * the subclass's IsForStoreItem accepts the item, and otherwise hides itself. GenerateBuyButtons
 * builds one price button per currency with a positive price, and each button routes through a
 * private handler into the virtual OnBuy. Craft, equip and soft-currency buys can each be taken
 * over once by an override callback. ToggleBlocker and PlayFlameEffect cover the UI with a blocker
 * while a craft animation plays.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Game.Server;
using System.Collections.Generic;
using DLC;

namespace Zenmetor.ContractKiller3
{
    public abstract class StoreScreenContent : MonoBehaviour
    {
        public GameObject Blocker;
        public UISprite FadeSprite;
        public GameObject CraftDoneEffect;
        public StoreScreenModelRotator ModelRotator;

        /// <summary>
        /// The store item this panel shows, set by every Init whether or not the panel accepts it.
        /// </summary>
        protected StoreItemRef avs;
        /// <summary>
        /// Prices cached by GenerateBuyButtons so the buy handlers can pass the price the button
        /// showed.
        /// </summary>
        protected int _priceSC;
        protected int _priceHC;
        protected int _priceTC;
        protected List<StoreBuyButton> _buyButtons = new List<StoreBuyButton>();
        /// <summary>
        /// Player level captured at activation; AddButton compares unlock levels against it.
        /// </summary>
        protected int _level;

        /// <summary>
        /// Tracks whether OnActivate ran without a matching OnDeactivate, so Deactivate calls
        /// OnDeactivate at most once and Awake knows whether to hide the object.
        /// </summary>
        bool _active;

        AssetBundlePack.Status _bundleStatus;

        /// <summary>
        /// One-shot overrides: each is called at most once in place of the normal handler and then
        /// cleared.
        /// </summary>
        Action _scBuyOverride;
        Action<StoreScreenContent> _craftOverride;
        Action<StoreScreenContent> _equipOverride;
        Action _onRefreshInvoked;
        Action _onReopenInvoked;

        public abstract bool IsForStoreItem(StoreItemRef storeItem);

        public StoreItemRef ItemRef
        {
            get { return avs; }
        }

        public void Init(StoreItemRef item, AssetBundlePack.Status status, Action onRefreshInvoked, Action onReopenInvoked)
        {
            avs = item;
            _bundleStatus = status;
            _onRefreshInvoked = onRefreshInvoked;
            _onReopenInvoked = onReopenInvoked;
            // The callbacks and item are stored before this check, so a rejected panel still holds
            // them.
            if (IsForStoreItem(item))
            {
                _active = true;
                _level = Env.play.rules.GetPlayerLevel();
                OnActivate();
            }
            else
            {
                Deactivate();
            }
        }

        public void Deactivate()
        {
            // The guard makes repeated calls harmless, including the Deactivate from Init on a
            // panel that was never active.
            if (_active)
            {
                _active = false;
                OnDeactivate();
            }
        }

        public void Refresh()
        {
            // Inactive panels skip refreshing; their content is rebuilt by OnActivate when they
            // are next turned on.
            if (gameObject.activeSelf)
            {
                OnRefresh();
            }
        }

        public void SetSCBuyOverride(Action scBuyOverride)
        {
            _scBuyOverride = scBuyOverride;
        }

        public void SetCraftOverride(Action<StoreScreenContent> craftOverride)
        {
            _craftOverride = craftOverride;
        }

        public void SetEquipOverride(Action<StoreScreenContent> equipOverride)
        {
            _equipOverride = equipOverride;
        }

        protected virtual void OnActivate()
        {
            gameObject.SetActive(true);
        }

        protected virtual void OnDeactivate()
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnRefresh()
        {
        }

        protected virtual Transform GetBuyButtonPosition()
        {
            return transform;
        }

        protected virtual void OnBuy(CountableItem.Type currency, int price)
        {
        }

        protected bool IsBundleContentAvailable()
        {
            return _bundleStatus == AssetBundlePack.Status.UpToDate;
        }

        /// <summary>
        /// Builds one buy button for a currency, taking the price cached by GenerateBuyButtons and
        /// the matching private handler.
        /// </summary>
        private void AddButton(CountableItem.Type currency, int unlockLevel)
        {
            Action onBuyHandler = null;
            int price = 0;
            switch (currency)
            {
                case CountableItem.Type.sc:
                    price = _priceSC;
                    onBuyHandler = OnSCBuy;
                    break;
                case CountableItem.Type.hc:
                    price = _priceHC;
                    onBuyHandler = OnHCBuy;
                    break;
                case CountableItem.Type.tc:
                    price = _priceTC;
                    onBuyHandler = OnTCBuy;
                    break;
                default:
                    Assertion.Fail("Unacceptable currency");
                    break;
            }
            Transform position = GetBuyButtonPosition();
            // An unlock level the player already meets is passed as zero; for example unlock 5 at
            // player level 7 becomes 0, while unlock 5 at level 3 stays 5.
            if (unlockLevel <= _level)
            {
                unlockLevel = 0;
            }

            StoreBuyButton button;
            // On a sale the button also gets the regular price from the rules, next to the current
            // cached price.
            bool sale = Env.play.HasNewPrice(avs, currency);
            if (sale)
            {
                int previousPrice = Env.play.rules.GetRegularPrice(avs, currency);
                button = StoreBuyButton.CreateSaleButton(position, currency, previousPrice, price, unlockLevel, onBuyHandler);
            }
            else
            {
                button = StoreBuyButton.CreateButton(position, currency, price, unlockLevel, onBuyHandler);
            }
            _buyButtons.Add(button);
        }

        /// <summary>
        /// Removes the previous buttons before anything else, so under the tutorial flag the panel
        /// ends up with no buttons at all, and the cached prices keep their old values.
        /// </summary>
        protected void GenerateBuyButtons()
        {
            PlayRules rules = Env.play.rules;
            HideBuyButtons();
            if (TutorialProps.DoNotShowBuyButtons)
            {
                return;
            }
            _priceSC = rules.GetPrice(avs, CountableItem.Type.sc);
            _priceHC = rules.GetPrice(avs, CountableItem.Type.hc);
            _priceTC = rules.GetPrice(avs, CountableItem.Type.tc);

            int lockSC = rules.GetLock(avs, CountableItem.Type.sc);
            int lockHC = rules.GetLock(avs, CountableItem.Type.hc);
            int lockTC = rules.GetLock(avs, CountableItem.Type.tc);

            bool scPurchase = _priceSC > 0;
            bool hcPurchase = _priceHC > 0;
            bool tcPurchase = _priceTC > 0;
            // Buttons are added in the order soft, tutorial-currency, hard; a price of zero or
            // below adds no button for that currency.
            if (scPurchase)
            {
                AddButton(CountableItem.Type.sc, lockSC);
            }
            if (tcPurchase)
            {
                AddButton(CountableItem.Type.tc, lockTC);
            }
            if (hcPurchase)
            {
                AddButton(CountableItem.Type.hc, lockHC);
            }
        }

        /// <summary>
        /// Buttons that are inactive are left untouched. Objects with UIButton components are
        /// toggled through them; objects without one are dimmed to 0.3 alpha and have their
        /// collider switched off instead.
        /// </summary>
        protected void SetButtonEnabled(GameObject button, bool enabled)
        {
            if (!button.activeSelf)
            {
                return;
            }
            UIButton[] components = button.GetComponents<UIButton>();
            foreach (UIButton component in components)
            {
                component.isEnabled = enabled;
            }
            if (components.Length == 0)
            {
                button.GetComponent<UIWidget>().alpha = enabled ? 1.0f : 0.3f;
                button.collider.enabled = enabled;
            }
        }

        protected virtual void HideBuyButtons()
        {
            foreach (StoreBuyButton button in _buyButtons)
            {
                DestroyImmediate(button.gameObject);
            }
            _buyButtons.Clear();
        }

        private void OnSCBuy()
        {
            if (_scBuyOverride != null)
            {
                _scBuyOverride();
                // Cleared after the call, so an override that sets a new override from inside its
                // own callback has that new one wiped.
                _scBuyOverride = null;
                return;
            }
            OnBuy(CountableItem.Type.sc, _priceSC);
        }

        private void OnHCBuy()
        {
            OnBuy(CountableItem.Type.hc, _priceHC);
        }

        private void OnTCBuy()
        {
            OnBuy(CountableItem.Type.tc, _priceTC);
        }

        protected void OnRefreshInvoked()
        {
            LangUtils.InvokeEvent(_onRefreshInvoked);
        }

        protected void OnReopenInvoked()
        {
            LangUtils.InvokeEvent(_onReopenInvoked);
        }

        protected void ToggleBlocker(bool blockerEnabled)
        {
            ToggleBlocker(blockerEnabled, true);
        }

        /// <summary>
        /// When a Blocker exists and is already in the requested state the method returns before
        /// the fade runs. With no Blocker the fade still runs. The fade animates alpha from 0 to
        /// 0.6 when enabling and from 0.6 to 0 when disabling.
        /// </summary>
        protected void ToggleBlocker(bool blockerEnabled, bool fade)
        {
            if (Blocker != null)
            {
                if (Blocker.activeSelf == blockerEnabled)
                {
                    return;
                }
                Blocker.gameObject.SetActive(blockerEnabled);
            }

            if (FadeSprite != null && fade)
            {
                FadeSprite.gameObject.AddMissingComponent<UIAnimationAlpha>().Setup(
                    blockerEnabled ? 0.0f : 0.6f,
                    blockerEnabled ? 0.6f : 0.0f,
                    0.0f,
                    0.3f,
                    Interpolators.EasingType.Linear
                ).ForcePlay();
            }
        }

        /// <summary>
        /// Blocks input without the fade, sets autorotation on the model and spawns the craft
        /// effect. When the effect reports that it has finished, the method waits for the end of
        /// the frame, removes the blocker and calls onFinish.
        /// </summary>
        public void PlayFlameEffect(Action onFinish)
        {
            ToggleBlocker(true, false);
            ModelRotator.SetAutorotation(new Vector3(0, 135f, 0));
            GameObject effect = Instantiate(CraftDoneEffect) as GameObject;
            // Placed halfway between the main camera and the model pivot; camera at (0,0,-10) and
            // pivot at (0,0,0) gives (0,0,-5).
            effect.transform.position = (Camera.main.transform.position + ModelRotator.RotationPivot.transform.position) * 0.5f;
            effect.transform.parent = ModelRotator.StaticPivot;
            effect.GetComponent<VisualEffect>().OnFinish += () =>
            {
                StartCoroutine(DelayCallCoroutine(() =>
                {
                    ToggleBlocker(false, false);
                    //we restore fade layer by default, so not much point to wait for it's completion
                    LangUtils.InvokeEvent(onFinish);
                }));
            };
        }

        /// <summary>
        /// Waits until the end of the current frame and then runs the action once.
        /// </summary>
        private System.Collections.IEnumerator DelayCallCoroutine(Action action)
        {
            yield return new WaitForEndOfFrame();
            action();
        }

        public void OnCraft()
        {
            if (_craftOverride != null)
            {
                _craftOverride(this);
                _craftOverride = null;
                return;
            }
            OnCraftPressed();
        }

        protected virtual void OnCraftPressed()
        {
        }

        public void OnEquip()
        {
            if (_equipOverride != null)
            {
                _equipOverride(this);
                _equipOverride = null;
                return;
            }
            OnEquipPressed();
        }

        protected virtual void OnEquipPressed()
        {
        }

        /// <summary>
        /// Hides the object on wake unless activation already happened. OnActivate sets _active
        /// before SetActive(true), so a panel woken by its own activation stays visible.
        /// </summary>
        protected virtual void Awake()
        {
            if(!_active)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
