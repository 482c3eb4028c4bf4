/*
 * Forwards NGUI press and drag events to a scroll view while following a single touch id. A press
 * or release from a different touch is ignored while one is held.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[AddComponentMenu("NGUI/Interaction/Drag Scroll View (CK3 Custom)")]
	public class UIDragScrollViewCustom : MonoBehaviour
	{
		public UIScrollView scrollView;

		private int _touchId;
		private bool _isPressed;

		public void Reset()
		{
			_isPressed = false;
		}

		private void OnPress (bool pressed)
		{
			if (_isPressed == pressed) 
			{
				return;
			}
			if (_isPressed && _touchId != UICamera.currentTouchID)
			{
				return;
			}
			_isPressed = pressed;
			_touchId = UICamera.currentTouchID;

			if (scrollView && enabled && NGUITools.GetActive(gameObject))
			{
				scrollView.Press(pressed);
			}
		}

		private void OnDrag (Vector2 delta)
		{
			if (_touchId != UICamera.currentTouchID)
			{
				return;
			}
			// A disabled scroll view drops the tracked touch, so later drags are ignored until a
			// new press.
			if (scrollView && !scrollView.enabled)
			{
				_touchId = -1;
				_isPressed = false;
				return;
			}
			if (scrollView && NGUITools.GetActive(this)) 
				scrollView.Drag();
		}
	}
}
