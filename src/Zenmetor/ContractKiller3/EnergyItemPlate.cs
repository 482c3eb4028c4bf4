/*
 * Store plate for the energy refill item that the rules return for the Full flag. Energy and
 * amount-change messages both refresh the owned count. The plate offers buying when energy is full
 * or none is owned, and offers using an owned item otherwise. Use consumes an item only when
 * energy is not full and the rules allow it.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EnergyItemPlate : PurchasableItemPlate, 
		Message.ISubscriber, MessageCountableAmountChanged.ISubscriber, MessageEnergyChanged.ISubscriber
	{
		public bool Full;

		public LabelLocalization Amount;

		public GameObject ButtonUse;

		public override void Refresh()
		{
			Amount.nonLocalizedText = GetAmount().ToString();
			base.Refresh();
		}

		public override void RefreshSale()
		{
			base.RefreshSale();
			ButtonBuy.gameObject.SetActive(CanBePurchased);
			ButtonUse.SetActive(!CanBePurchased);
		}

		protected override bool CanBePurchased 
		{
			// Owning 2 while energy is below full gives false, so the use button shows. Owning 0,
			// or having full energy, shows the buy button.
			get { return Env.play.IsEnergyFull() || GetAmount() == 0; }
		}

		protected override void Start()
		{
			base.Start();
			// The item is bound after base.Start with level -1, and subscription follows, so
			// message handlers always see a bound Item.
			base.Init(Env.play.rules.GetRefillEnergyItem(Full), -1);
			GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		protected override void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
			base.OnDestroy();
		}

		protected override void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			// The countable is bought through play before the base purchase handling runs.
			Env.play.BuyCountable(storeItem, currency, price, withConversion);
			base.Buy(storeItem, currency, price, withConversion);
		}

		public void Use()
		{
			if (Env.play.IsEnergyFull())
			{
                StandardDialog.CreateOK(Strings.GetString("LID_FULL_ENERGY_TITLE"), Strings.GetString("LID_FULL_ENERGY_MESSAGE"));
			}
			else
			{
				CountableItem.Type countableItem = CountableItem.fromString(Item.Get_item_id());
				if (Env.play.rules.CanConsumeItem(countableItem))
				{
					Env.play.ConsumeEnergyItem(countableItem);
					return;
				}
			}
		}

		public void OnEnergyChanged(int amount)
		{
			Refresh();
		}

		public void OnCountableAmountChanged(string id, int amount)
		{
			if (id == Item.id)
			{
				Refresh();
			}
		}

		private int GetAmount()
		{
			return Env.play.rules.GetAmount(Item.Get_item_id()); 
		}
	}
}
