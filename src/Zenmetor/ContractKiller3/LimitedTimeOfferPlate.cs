/*
 * Shows the remaining time of the active limited-time offer, measured against server time, and
 * hides itself when there is no offer or it has ended.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class LimitedTimeOfferPlate : MonoBehaviour {
		public LabelLocalization Label;

		DoRarely _timerDoRarely = new DoRarely();

		void Update() {
			// Refresh is throttled through DoRarely instead of running every frame. Once hidden,
			// this object's Update no longer runs, so Refresh must be called from outside to show
			// the plate again.
			if (_timerDoRarely.DoEvery(1)) {
				Refresh();
			}
		}

		public void Refresh() {
			LimitedTimeOfferRef ltoRef = Env.offers.GetActiveLimitedTimeOffer();
			if (ltoRef != null) {
				var dt = Env.offers.GetLimitedTimeOfferEndTime(ltoRef);
				var now = Env.serverTime.UtcNow;
				if (now < dt) {
					Label.nonLocalizedText = dt.Subtract(now).ToStringStyle1();
					gameObject.SetActive(true);
				} else {
					gameObject.SetActive(false);
				}
			} else {
				gameObject.SetActive(false);
			}
		}

		public void ShowDialog() {
			var ltoRef = Env.offers.GetActiveLimitedTimeOffer();
			if (ltoRef != null) {
				LimitedTimeOfferDialog.Create(ltoRef, false);
			}
		}
	}
}
