/*
 * Locks a button by disabling its collider and showing the Locked overlay; the button starts
 * unlocked.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class LockableButton : MonoBehaviour {
		public GameObject Locked;
		Collider _collider;

		void Awake () {
			_collider = GetComponent<Collider>();
			SetLocked(false);
		}

		public void SetLocked(bool locked) {
			// Without a collider, SetLocked changes nothing, including the overlay.
			if (_collider != null) {
				_collider.enabled = !locked;
				if (gameObject.activeSelf) {
					// force to invalidate current hover activity
					gameObject.SetActive(false);
					gameObject.SetActive(true);
				}
				Locked.gameObject.SetActive(locked);
			}
		}

		public bool IsLocked() {
			return !_collider.enabled;
		}
	}
}
