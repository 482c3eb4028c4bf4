/*
 * Shows an item pack as a single animated content plate and forwards purchases to the game's buy
 * flow.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
    public class StoreScreenContentItemPack : StoreScreenContent
    {
        public UnityEngine.Transform ItemsContainer;

        ItemPackRef _item;
        private List<ItemPackContentPlate> _plates = new List<ItemPackContentPlate>();

        public override bool IsForStoreItem(StoreItemRef storeItem)
        {
            // Unlike the other panels, this test is made on the store item itself, not on its item
            // field.
            return storeItem is ItemPackRef;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            _item = avs as ItemPackRef;
            Init();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();
            RemoveAllItems();
        }

        protected override void OnBuy(CountableItem.Type currency, int price)
        {
            // Uses the price cached when the button was generated; the completion callback does
            // nothing.
            Env.play.TryToBuy(_item, currency, price,
                (StoreItemRef i, CountableItem.Type c, int p) =>
                {
                });
        }

        protected override void Awake()
        {
            base.Awake();
        }

        private void Init()
        {
            PopulateItems();
            SetupBuyButton();
        }

        private void PopulateItems()
        {
            // Existing plates are removed first, so the panel shows exactly one plate. The plate
            // gets the reopen callback, so it can ask the owner to reopen the screen.
            RemoveAllItems();
            ItemPackContentPlate plate = ItemPackContentPlate.Create();
            plate.gameObject.PlaceUnder(ItemsContainer);
            plate.Init(_item, 1100, OnReopenInvoked);
            plate.gameObject.GetComponent<UIAnimationMoveHere>().SetSkipFrame(2).Play();
            _plates.Add(plate);
        }

        private void RemoveAllItems()
        {
            _plates.ForEach((plate) => { plate.Remove(); });
            _plates.Clear();
        }

        private void SetupBuyButton()
        {
        }

        private void HideBuyButton()
        {
        }
    }
}
