/*
 * Invokes a callback when a target transform enters a local-space box. Each physics step converts
 * the target into this object's local space and tests the box. When the target is outside, it also
 * tests the segment from the previous sample, so fast movement through the box still counts. The
 * callback fires on entry and again only after the target has left.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun {
	public class GizmoTrigger : MonoBehaviour {
		public Bounds Bounds;

		private bool _triggered;
		private Action _onTriggered;
		private bool _enabled;

		private Transform _target;
		private Vector3 _previousTargetPosition;

		public void EnableTrigger(Transform target, Action onTriggered) {
			_triggered = false;
			_onTriggered = onTriggered;
			_enabled = true;
			_target = target;
			_previousTargetPosition = target.position;
		}

		public void DisableTrigger() {
			_enabled = false;
			_onTriggered = null;
		}

		private void FixedUpdate() {
			if (!_enabled) {
				return;
			}
			
			var position = transform.InverseTransformPoint(_target.position);
			var isInside = Bounds.Contains(position);
			
			if (!isInside) {
				var previousPosition = transform.InverseTransformPoint(_previousTargetPosition);
				_previousTargetPosition = _target.position;

				var direction = position - previousPosition;
				var ray = new Ray(previousPosition, direction);
				
				float distance;
				var isIntersect = Bounds.IntersectRay(ray, out distance);
				
				// Ray normalizes its direction, so distance is in local units. Comparing squares
				// checks that the hit lies within this step's segment; for example, a hit 1.5
				// ahead on a 2-unit move passes because 2.25 <= 4.
				isInside = isIntersect && distance * distance <= direction.sqrMagnitude;
			}
			
			if (isInside) {
				if (!_triggered && _onTriggered != null) {
					_onTriggered();
				}
				_triggered = true;
			} else {
				_triggered = false;
			}
		}

		void OnDrawGizmos() {
			DrawGizmos(false);
		}
		void OnDrawGizmosSelected() {
			DrawGizmos(true);
		}

		private void DrawGizmos(bool selected) {
			Gizmos.matrix = transform.localToWorldMatrix;
			if (_enabled) {
				Gizmos.color = new Color(0f, 0f, 0f, 0.5f);
			} else {
				Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
			}
			if (selected) {
				Gizmos.DrawCube(Bounds.center, Bounds.extents);
			} else {
				Gizmos.DrawWireCube(Bounds.center, Bounds.extents);
			}
		}
	}

}
