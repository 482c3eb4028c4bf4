/*
 * Fades the finger-scan effect in or out. It activates the object before a fade-in and deactivates
 * it when a fade-out ends; repeated calls with the same state do nothing.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class FingerScan : MonoBehaviour {
		public UIAnimationAlphaPanel AppearAnimation;
		/// <summary>
		/// Starts true so that the first Toggle(false) runs the fade-out.
		/// </summary>
		bool _active = true;

		void Awake () {
			Assertion.Check(AppearAnimation != null);
		}

		public void Toggle(bool toggle) {
			if (_active != toggle) {
				_active = toggle;
				AppearAnimation.from = toggle ? 0 : 1;
				AppearAnimation.to = toggle ? 1 : 0;
				AppearAnimation.ForcePlay();
				if (toggle) {
					gameObject.SetActive(true);
					// Clears the deactivate callback so an interrupted fade-out cannot hide the
					// object afterwards.
					AppearAnimation.onFinish = null;
				} else {
					AppearAnimation.onFinish = () => gameObject.SetActive(false);
				}
			}
		}
	}
}
