/*
 * Moves and scales the selection crosshair toward a chosen mission plate with spring damping every
 * frame. It also sizes its four guide lines to reach the edges of the map area from wherever the
 * crosshair currently sits.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class CampaignSelection : MonoBehaviourExt {
		public UISprite Left;
		public UISprite Right;
		public UISprite Top;
		public UISprite Bottom;

		public UISprite Circle0;
		public UISprite Circle1;
		public UISprite Circle2;

		MissionNodePlate _targetPlate;
		Vector3 _targetPos;
		public float Damping = 10f;
		float _targetScale = 1f;

		bool _fullMode = true;

		public void SetLinesSizes (Vector2 sizes) {
			// Each line reaches from the crosshair to one edge: for width 2000 and x = 100, Left
			// is 1100 and Right is 900.
			Left.width = Mathf.CeilToInt(sizes.x / 2.0f + transform.localPosition.x);
			Right.width = Mathf.CeilToInt(sizes.x / 2.0f - transform.localPosition.x);

			Top.width = Mathf.CeilToInt(sizes.y / 2.0f - transform.localPosition.y);
			Bottom.width = Mathf.CeilToInt(sizes.y / 2.0f + transform.localPosition.y);
		}

		public void SetTarget (MissionNodePlate plate){
			// Cleared here so the next Update recomputes it against the new target.
			IsTargetSelected = false;
			_targetPlate = plate;
			// A missing or hidden plate sends the crosshair toward a far-off point, so it drifts
			// away and grows to full scale.
			_targetPos = (_targetPlate != null && _targetPlate.IsShown) ? _targetPlate.transform.localPosition : new Vector3(10000, 10000, 0);
		}

		public bool IsTargetSelected { get; private set; }

		public void ToggleFullMode(bool enable) {
			// An unchanged mode returns early so the fade is not restarted.
			if (_fullMode == enable) {
				return;
			}

			_fullMode = enable;
			NGUITools.AddMissingComponent<UIAnimationAlpha>(Circle1.gameObject).Setup(Circle1.alpha, enable ? 1 : 0, 0f, 0.5f, Interpolators.EasingType.Linear).Play();
			NGUITools.AddMissingComponent<UIAnimationAlpha>(Circle2.gameObject).Setup(Circle1.alpha, enable ? 1 : 0, 0f, 0.5f, Interpolators.EasingType.Linear).Play();
		}

		public void SetTargetScale (float scale) {
			_targetScale = scale;
		}

		void Awake () {
			SetTarget(null);
		}

		void Update () {
			Vector3 currentPos = transform.localPosition;
			var distance = Vector3.Distance(currentPos, _targetPos);
			IsTargetSelected = distance < 1;
			if (!IsTargetSelected) { // isn't selected by clicks
				// Scale grows with distance and caps at 1.8 from 1000 units on; a target 500 units
				// away gives 1.4.
				SetTargetScale(Mathf.Lerp(1, 1.8f, distance / 1000));
			}

			if (!IsTargetSelected) {
				// Once within one unit of the target, the crosshair stops moving.
				transform.localPosition = NGUIMath.SpringLerp(currentPos, _targetPos, Damping, RealTime.deltaTime);
			}
			transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(_targetScale, _targetScale, _targetScale), RealTime.deltaTime * 10f);
		}
	}
}
