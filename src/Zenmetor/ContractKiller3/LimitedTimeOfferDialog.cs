/*
 * Modal offer dialog that shows two item packs and a countdown to the offer's end. Init builds a
 * wide, highlighted card for the first pack and a narrower, plain one for the second. Buying
 * either pack fires an analytics event when the dialog was opened for the first time, then
 * destroys the dialog. Update refreshes the countdown once per second and destroys the dialog once
 * server time reaches the end time.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class LimitedTimeOfferDialog : ModalDialogContent {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/LimitedTimeOfferDialog";

        public LabelLocalization Title;
        public LabelLocalization TimeLeft;
        public Transform Pack1Container;
        public Transform Pack2Container;

        private DateTime _offerEndTime;
        private DoRarely _timerDoRarely = new DoRarely();
        private bool _firstTime;

        /// <summary>
        /// _firstTime is set after Init. This still works because the buy callbacks read it only
        /// when a purchase completes.
        /// </summary>
        public static LimitedTimeOfferDialog Create(LimitedTimeOfferRef offer, bool firstTime) {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as LimitedTimeOfferDialog;
            dialog.Init(offer);
            dialog._firstTime = firstTime;
            return dialog;
        }

        private void Init(LimitedTimeOfferRef offer) {
            Title.nonLocalizedText = Strings.GetString("LID_LIMITED_TIME_OFFER_TITLE");

            var pack1 = Env.play.reference.Get<ItemPackRef>(offer.item_pack_1);
            var pack1Widget = ItemPackContentPlate.Create();
            Utils.PlaceUnder(pack1Widget.gameObject, Pack1Container);
            // The main pack gets width 900; the second pack gets 600 and has its highlight turned
            // off.
            pack1Widget.Init(pack1, 900, () => {
                if (_firstTime) Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(pack1);
                Destroy();
            });

            var pack2 = Env.play.reference.Get<ItemPackRef>(offer.item_pack_2);
            var pack2Widget = ItemPackContentPlate.Create();
            Utils.PlaceUnder(pack2Widget.gameObject, Pack2Container);
            pack2Widget.Init(pack2, 600, () => {
                if (_firstTime) Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(pack2);
                Destroy();
            });
            pack2Widget.TurnOffHighlight();

            // This end time is compared with server UTC time in RefreshTime.
            _offerEndTime = Env.offers.GetLimitedTimeOfferEndTime(offer);

            base.Init();
        }

        private void RefreshTime() {
            var nowUtc = Env.serverTime.UtcNow;
            // Once server time reaches the end time, the offer has expired and the dialog closes
            // itself.
            if (nowUtc < _offerEndTime) {
                TimeLeft.nonLocalizedText = Strings.GetStringFormat("LID_TIME_LEFT", UIUtil.ToStringStyle1(_offerEndTime - nowUtc));
            } else {
                Destroy();
            }
        }

        private void Start() {
        }

        private void Update() {
            // Throttled to once per second.
            if (_timerDoRarely.DoEvery(1f)) {
                RefreshTime();
            }
        }
    }
}
