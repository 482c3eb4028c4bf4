/*
 * Smoothly scrolls an NGUI scroll view, one step per LateUpdate, until a chosen child sits near
 * the centre of the view. It gives up as soon as the user drags or a spring panel takes over.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(UIScrollView))]
	public class ScrollViewAutoScroll : MonoBehaviour
	{
		public float DragThreshold = 0.005f;				// скорость до которой можно культурно осметь отправить скроллинг на автоматический режим
		public float ScrollThreshold = 0.01f;				// когда скроллер в этой области, скролинг автоматический отключается
		public float AutoScrollDamping = 2.0f;

		private UIScrollView _scrollView;
		private SpringPanel _panel;
		private Transform _target;
		private bool _shouldScroll;
		private Type _type;

		private void Awake()
		{
			_scrollView = GetComponent<UIScrollView>();

			switch (_scrollView.movement)
			{
				case UIScrollView.Movement.Horizontal: _type = Type.Horizontal; break;
				case UIScrollView.Movement.Vertical: _type = Type.Vertical; break;
				// Other movement modes map to None, which makes ScrollTo do nothing.
				default: _type = Type.None; break;
			}
		}

		private void LateUpdate()
		{
			UpdateAutoScroll();
		}

		public void ScrollTo(Transform target)
		{
			// Starts only when the content is larger than the view along the single scrolling
			// axis.
			if ((_scrollView.shouldMoveHorizontally && _type == Type.Horizontal)
				|| (_scrollView.shouldMoveVertically && _type == Type.Vertical))
			{
				_target = target;
				_shouldScroll = true;
				_scrollView.DisableSpring();
				_scrollView.RestrictWithinBounds(true);
			}
		}

		private void UpdateAutoScroll()
		{
			if (_shouldScroll && _target != null)
			{
				_panel = GetComponent<SpringPanel>();
				// Only horizontal momentum is compared with DragThreshold, also for vertical
				// views.
				if ((_panel != null && _panel.enabled) || (Mathf.Abs(_scrollView.currentMomentum.x) > DragThreshold))
				{
					_shouldScroll = false;
					return;
				}

				var cam = NGUITools.FindCameraForLayer(gameObject.layer);
				var viewPos = cam.WorldToViewportPoint(_target.position);
				float xCoef = (_type == Type.Horizontal) ? viewPos.x : viewPos.y;
				xCoef -= 0.5f;
				// xCoef is the target's offset from the viewport centre on the scrolling axis, and
				// each frame moves a damped share of it scaled by screen width. Example: viewport
				// 0.8, damping 2, deltaTime 0.02 and width 1000 give an offset of 0.3, a Lerp
				// factor of 0.04 and a move of -12.
				float relativeX = -Mathf.Sign(xCoef) * UIUtil.ScreenWidth() * Mathf.Lerp(0, Mathf.Abs(xCoef), Time.deltaTime * AutoScrollDamping);
				Vector3 motionDelta = (_type == Type.Horizontal) ? new Vector3(relativeX, 0, 0) : new Vector3(0, relativeX, 0);
				_scrollView.MoveRelative(motionDelta);
				_scrollView.UpdateScrollbars(true);
				// Stops once the view hits its bounds or the target is within ScrollThreshold of
				// the centre.
				if (_scrollView.RestrictWithinBounds(true) || Mathf.Abs(xCoef) < ScrollThreshold)
				{
					_shouldScroll = false;
				}
			}
		}

		enum Type
		{
			None,
			Horizontal,
			Vertical
		}
	}
}
