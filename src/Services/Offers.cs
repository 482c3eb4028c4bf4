/*
 * Tracks offer display state. One-time offers store a per-offer flag in PlayerPrefs under the
 * offer id: "opened" marks the offer as forced and "showed" marks it as forbidden. A limited-time
 * offer is announced only once per offer id. Its end time is read from the expiration of the
 * watchdog item that refers to it.
 */
using UnityEngine;
using System;
using System.IO;

using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

using EntityRef = Zenmetor.ContractKiller3.Model.EntityRef;

namespace Services
{
    public class Offers : Service
    {
        const string OTO_VALUE_OPENED = "opened";
        const string OTO_VALUE_CLOSED = "showed";

        public Offers(){}

        public LimitedTimeOfferRef GetActiveLimitedTimeOffer()
        {
            return Env.play.GetActiveLimitedTimeOffer();
        }

        /// <summary>
        /// Any other stored value, including a missing key, is neither forced nor forbidden.
        /// </summary>
        public bool IsOneTimeOfferForced(string id)
        {
            return PlayerPrefs.GetString(id) == OTO_VALUE_OPENED;
        }

        public bool IsOneTimeOfferForbidden(string id)
        {
            return PlayerPrefs.GetString(id) == OTO_VALUE_CLOSED;
        }

        public void OnOneTimeOfferPopupOpened(string id)
        {
            PlayerPrefs.SetString(id, OTO_VALUE_OPENED);
        }

        public void OnOneTimeOfferPopupClosed(string id)
        {
            PlayerPrefs.SetString(id, OTO_VALUE_CLOSED);
        }

        public void TryShowLimitedTimeOfferPopup()
        {
            var offer = GetActiveLimitedTimeOffer();
            // Nothing is shown while the drone tutorial is in progress.
            if(offer == null || TutorialProps.DroneTutorialInProgress)
                return;

            // Storing the last announced id means the dialog and analytics event fire once per
            // offer. A new offer id shows again.
            if(offer.id != PlayerPrefs.GetString( "last_lto_announced" ))
            {
                Env.gameAnalytics.ECO__ITEM_RECOMMENDED(offer);

                PlayerPrefs.SetString( "last_lto_announced", offer.id );

                LimitedTimeOfferDialog.Create(offer, true);
            }
        }

        public DateTime GetLimitedTimeOfferEndTime(LimitedTimeOfferRef offer)
        {
            var rules = Env.play.rules;

            // Scans from the end of the list and matches by reference identity, so the last
            // matching watchdog item wins. DateTime.MinValue means no timer was found.
            for (int i = rules.gameState.WatchdogItems.Count - 1; i >= 0; --i)
            {
                var watchdogItem = rules.gameState.WatchdogItems[i];
                var propRef = rules.reference.Get<EntityRef>(watchdogItem.Id);
                if(propRef is LimitedTimeOfferRef && ReferenceEquals(propRef, offer))
                    return watchdogItem.ExpirationTime;
            }
            return DateTime.MinValue;
        }
    }
}
