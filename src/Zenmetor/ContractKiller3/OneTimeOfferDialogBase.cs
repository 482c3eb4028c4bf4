/*
 * Provides the shared base for one-time offer popups. SetOffer stores the offer, sets the
 * localized title and reports the popup as opened. Destroy reports it as closed with the same
 * offer id. Subclasses must call SetOffer before the dialog can be destroyed.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class OneTimeOfferDialogBase : ModalDialogContent
    {
        public LabelLocalization Title;

        private OneTimeOfferRef _offer;

        //==================================================================================================================

        protected OneTimeOfferDialogBase() {}
        
        /// <summary>
        /// Closing asks for confirmation first, and only the Yes answer destroys the dialog.
        /// </summary>
        public void OnClosePressed()
        {
            StandardDialog.CreateYesNo(
                Strings.GetString("LID_ONE_TIME_OFFER_CLOSING_CONFIRMATION_TITLE"),
                Strings.GetString("LID_ONE_TIME_OFFER_CLOSING_CONFIRMATION_MESSAGE"),
                Destroy);
        }

        public override void Destroy()
        {
            // Reads _offer, so this needs SetOffer to have run, which both subclass Create methods
            // do before Init.
            Env.offers.OnOneTimeOfferPopupClosed(_offer.id);
            base.Destroy();
        }

        protected virtual void SetOffer(OneTimeOfferRef offer)
        {
            _offer = offer;
            Title.nonLocalizedText = Strings.GetString(offer.lid_title);
            Env.offers.OnOneTimeOfferPopupOpened(_offer.id);
        }
    }
}
