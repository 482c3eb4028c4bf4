/*
 * Shows one store purchase button for a single currency. The static factories load the button
 * prefab under a given transform and pick the first currency among sc, hc and tc that has a
 * positive price. They then set it up as a regular or sale button, which fixes the currency
 * visuals, the price labels, the level lock and the stored click callback. A click goes through
 * only after the frame countdown run in Update has finished and while the button is armed. Each
 * accepted click disarms the button, and a MessageBuyOperationFailed or a new Init arms it again.
 */
using System;

using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreBuyButton : MonoBehaviour, MessageBuyOperationFailed.ISubscriber
	{
		/// <summary>
		/// Number of Update calls to wait before clicks count while a tutorial is in progress;
		/// outside a tutorial the countdown starts at 0.
		/// </summary>
		private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;

		public LabelLocalization CurrencyAmountLabel = null;
		public LabelLocalization OldCurrencyAmountLabel = null;
		public LabelLocalization LockedLabel = null;
		public LabelLocalization InfoLabel = null;
		public Transform PriceBlock = null;
		public GameObject Locked = null;
		public GameObject Unlocked = null;

		public GameObject Sale;

		public GameObject BackgroundSC = null;
		public GameObject BackgroundHC = null;
		public GameObject BackgroundTC = null;
		
		public GameObject IconSC = null;
		public GameObject IconHC = null;
		public GameObject IconTC = null;
		
		public UIWidget Widget = null;
		
		/// <summary>
		/// Counted down once per Update until _initialized is set; Init reloads it.
		/// </summary>
		private int _framesBeforeInit = 0;
		private bool _initialized;
		/// <summary>
		/// Armed flag: set by Init and by a failed-buy message, cleared by every accepted click.
		/// </summary>
		private bool _enabledForBuy;
		
		private Action _onClick;
		
		/// <summary>
		/// Currency chosen by Init; it decides which background and icon are active and which
		/// tutorial item type is set.
		/// </summary>
		public CountableItem.Type Currency { get; private set; }

		void Awake()
		{
			_initialized = false;
			_enabledForBuy = false;

			// Subscribing here and unsubscribing in OnDestroy ties the subscription to the
			// object's lifetime, so OnBuyOperationFailed can arm the button again.
			GameMessenger.Get<MessageBuyOperationFailed>().Subscribe(this);
		}
		
		void Update()
		{
			if (!_initialized)
			{
				// Pre-decrement: with the counter at 0 the first Update sets _initialized;
				// starting from 5 it takes five Update calls (4, 3, 2, 1, 0).
				if (--_framesBeforeInit <= 0)
				{
					_initialized = true;
				}
			}
		}

		void OnDestroy()
		{
			GameMessenger.Get<MessageBuyOperationFailed>().Unsubscribe(this);
		}
		
		public void OnButtonClicked()
		{
			// Both flags must be set; clearing _enabledForBuy before invoking makes further clicks
			// do nothing until the button is armed again.
			if (_initialized && _enabledForBuy)
			{
				_enabledForBuy = false;
				_onClick.InvokeEvent();
			}
		}

		/// <summary>
		/// Reached through the MessageBuyOperationFailed subscription; arming the button lets the
		/// player try the purchase again.
		/// </summary>
		public void OnBuyOperationFailed()
		{
			_enabledForBuy = true;
		}

		/// <summary>
		/// Tries currencies in the order sc, hc, tc and bakes the winning price into the callback.
		/// For example, prices sc 0, hc 50, tc 20 give an hc button whose click calls onClick(hc,
		/// 50). If no price is positive, nothing is set up.
		/// </summary>
		public void InitRegular(StoreItemRef storeItem, Action<CountableItem.Type, int> onClick)
		{
			int priceSC = Env.play.rules.GetPrice(storeItem, CountableItem.Type.sc);
			int priceHC = Env.play.rules.GetPrice(storeItem, CountableItem.Type.hc);
			int priceTC = Env.play.rules.GetPrice(storeItem, CountableItem.Type.tc);
			
			if (priceSC > 0)
			{
				InitRegular(CountableItem.Type.sc, priceSC, storeItem.Get_level_lock_SC(), () => onClick(CountableItem.Type.sc, priceSC));
			}
			else if (priceHC > 0)
			{
				InitRegular(CountableItem.Type.hc, priceHC, storeItem.Get_level_lock_HC(), () => onClick(CountableItem.Type.hc, priceHC));
			}
			else if (priceTC > 0)
			{
				InitRegular(CountableItem.Type.tc, priceTC, storeItem.Get_level_lock_TC(), () => onClick(CountableItem.Type.tc, priceTC));
			}
		}
		
		public void InitRegular(CountableItem.Type currency, int price, int lockedLevel, Action onClick)
		{
			// Regular buttons pass 0 as the old price and hide the sale decoration.
			SetSale(0, price, false);
			
			Init(currency, lockedLevel, onClick);
		}
		
		public void InitSale(CountableItem.Type currency, int oldPrice, int newPrice, int lockedLevel, Action onClick)
		{
			SetSale(oldPrice, newPrice, true);
			
			Init(currency, lockedLevel, onClick);
		}
		
		public void SetEnabled(bool enabled)
		{
			// Only UIButton components on this object are changed, not those on children.
			foreach (var button in GetComponents<UIButton>())
			{
				button.isEnabled = enabled;
			}
		}

		/// <summary>
		/// Shared setup for regular and sale buttons. SetSale runs first because a lock blanks the
		/// price label that SetSale filled.
		/// </summary>
		private void Init(CountableItem.Type currency, int lockedLevel, Action onClick)
		{
			Currency = currency;
			BackgroundSC.SetActive(Currency == CountableItem.Type.sc);
			BackgroundHC.SetActive(Currency == CountableItem.Type.hc);
			BackgroundTC.SetActive(Currency == CountableItem.Type.tc);
			IconSC.SetActive(Currency == CountableItem.Type.sc);
			IconHC.SetActive(Currency == CountableItem.Type.hc);
			IconTC.SetActive(Currency == CountableItem.Type.tc);
			
			if (InfoLabel != null)
			{
				InfoLabel.gameObject.SetActive(false);
			}
			
			// A lockedLevel of 0 or less means the button is unlocked.
			bool showLocked = lockedLevel > 0;
			if (Locked != null)
			{
				Locked.SetActive(showLocked);
			}
			if (Unlocked != null)
			{
				Unlocked.SetActive(!showLocked);
			}
			// With the collider disabled and the callback dropped, a locked button cannot start a
			// purchase.
			collider.enabled = !showLocked;
			
			_onClick = showLocked ? null : onClick;
			
			// show lock
			if (Locked != null)
			{
				if (showLocked)
				{
					// The price text stays blank until a later SetSale writes it again.
					CurrencyAmountLabel.nonLocalizedText = string.Empty;
				}

				if (PriceBlock != null)
				{
					// The price block moves 15 local units left while the lock is shown.
					PriceBlock.SetLocalX(showLocked ? -15 : 0);
				}

				// The lock text is written whenever Locked exists, even when the lock is hidden.
				LockedLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_LOCK_LEVEL", lockedLevel);
			}

			// Maps the currency to the matching tutorial buy item type when a TutorialElement is
			// present.
			TutorialElement el = GetComponent<TutorialElement>();
			if (el != null)
			{
				switch (Currency)
				{
					case CountableItem.Type.sc:
						el.ItemType = TutorialElements.ItemType.SCBuy;
						break;
						
					case CountableItem.Type.hc:
						el.ItemType = TutorialElements.ItemType.HCBuy;
						break;
						
					case CountableItem.Type.tc:
						el.ItemType = TutorialElements.ItemType.TCBuy;
						break;
				}
			}
			
			// Each Init restarts click gating: the button is armed and the countdown starts at 0,
			// or at FRAMES_BEFORE_INIT_IN_TUTORIAL during a tutorial.
			_initialized = false;
			_enabledForBuy = true;
			_framesBeforeInit = 0;
			if (TutorialProps.InProgress)
			{
				_framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
			}
		}

		private void SetSale(int oldPrice, int newPrice, bool isOnSale)
		{
			// The n0 format gives grouped thousands with no decimals, for example 12500 becomes
			// 12,500 in an English culture.
			CurrencyAmountLabel.nonLocalizedText = newPrice.ToString("n0");
			OldCurrencyAmountLabel.nonLocalizedText = oldPrice.ToString("n0");

			// On sale the new price goes to the mirror of the old price's local Y (old at y 12
			// puts new at y -12); otherwise it sits at y 0.
			CurrencyAmountLabel.transform.SetLocalY(isOnSale ? -OldCurrencyAmountLabel.transform.localPosition.y : 0);

			Sale.SetActive(isOnSale);
		}

		/// <summary>
		/// Returns the first button created in the order sc, hc, tc, or null when no currency has a
		/// positive price.
		/// </summary>
		public static StoreBuyButton CreateButton(StoreItemRef storeItem, Transform position, Action<CountableItem.Type, int> onClick)
		{
			StoreBuyButton button = null;

			if (button == null)
			{
				button = TryCreateButton(storeItem, CountableItem.Type.sc, position, storeItem.Get_level_lock_SC(), onClick);
			}

			if (button == null)
			{
				button = TryCreateButton(storeItem, CountableItem.Type.hc, position, storeItem.Get_level_lock_HC(), onClick);
			}
			
			if (button == null)
			{
				button = TryCreateButton(storeItem, CountableItem.Type.tc, position, storeItem.Get_level_lock_TC(), onClick);
			}
			
			return button;
		}

		/// <summary>
		/// A price of 0 or less returns null so the caller moves on to the next currency. When
		/// HasNewPrice is true, the regular price is shown as the old price and the current price
		/// as the new one. The callback captures this currency and price.
		/// </summary>
		private static StoreBuyButton TryCreateButton(StoreItemRef storeItem, CountableItem.Type currency, Transform position, int levelLock, Action<CountableItem.Type, int> onClick)
		{
			int price = Env.play.rules.GetPrice(storeItem, currency);
			if (price > 0)
			{
				bool hasNewPrice = Env.play.HasNewPrice(storeItem, currency);
				if (hasNewPrice)
				{
					int regularPrice = Env.play.rules.GetRegularPrice(storeItem, currency);
					return CreateSaleButton(position, currency, regularPrice, price, levelLock, () => onClick(currency, price));
				}

				return CreateButton(position, currency, price, levelLock, () => onClick(currency, price));
			}

			return null;
		}
		
		public static StoreBuyButton CreateButton(Transform position, CountableItem.Type currency, int price, int lockedLevel, Action onClick)
		{
			GameObject go = CreateObject(position);
			StoreBuyButton button = go.GetComponent<StoreBuyButton>();
			
			button.InitRegular(currency, price, lockedLevel, onClick);

			return button;
		}
		
		public static StoreBuyButton CreateSaleButton(Transform position, CountableItem.Type currency, int oldPrice, int newPrice, int lockedLevel, Action onClick)
		{
			GameObject go = CreateObject(position);
			StoreBuyButton button = go.GetComponent<StoreBuyButton>();
			
			button.InitSale(currency, oldPrice, newPrice, lockedLevel, onClick);

			return button;
		}

		/// <summary>
		/// Loads the button prefab, parents it under position and zeroes its local position;
		/// callers then read the StoreBuyButton component from it.
		/// </summary>
		private static GameObject CreateObject(Transform position)
		{
			GameObject go = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/StoreButtonBuy");
			Utils.PlaceUnder(go, position);
			go.transform.localPosition = Vector3.zero;

			return go;
		}
	}
}
