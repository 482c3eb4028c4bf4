/*
 * On Awake, stretches the panel's clip region to the full screen width, height or both as flagged,
 * leaving its centre and any unflagged size unchanged.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	[RequireComponent(typeof(UIPanel))]
	public class ClipRangeStretcher : MonoBehaviour {
		public bool Horizontal;
		public bool Vertical;

		void Awake() {
			var panel = GetComponent<UIPanel>();
			var regionRange = panel.baseClipRegion;

			if (Horizontal) {
				regionRange.z = Utils.GetWidth();
			}

			if (Vertical) {
				regionRange.w = Utils.GetHeight();
			}

			panel.baseClipRegion = regionRange;
		}
	}
}
