/*
 * Lazily created singleton arrow that points at a UI widget and glides there. PointAt stores the
 * target and pivot, places the arrow's panel one depth above the target's panel and fades it in.
 * Update then damps position and rotation toward the target each frame using RealTime.deltaTime.
 * Hide fades the arrow out and deactivates the object when the fade finishes.
 */
using UnityEngine;
using LayerMask = UnityEngine.LayerMask;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Rect = UnityEngine.Rect;
using Mathf = UnityEngine.Mathf;

using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;

namespace Zenmetor.ContractKiller3
{
	public class TutorialArrow : MonoBehaviour, ITutorialEntity
	{
		const float ARROW_INITIAL_ANGLE = 90;

		/// <summary>
		/// Per-second lerp factors: at 60 fps the position covers about 10/60, roughly 17%, of the
		/// remaining distance each frame.
		/// </summary>
		const float ARROW_POSITION_DAMPING = 10;
		const float ARROW_ROTATION_DAMPING = 7;

		const string PREFAB_PATH = "GUI/Common/Prefabs/TutorialArrow";
		
		private static TutorialArrow _instance = null;

		public Transform RotateTransform;

		private UIPanel _panel;
		private UIAnimationAlphaPanel _alphaAnimation;
		private Transform _transform;

		private UICamera _camera;

		private UIWidget _target;
		private UIWidget.Pivot _pivot;

		public static TutorialArrow Instance
		{
			get
			{
				if (_instance == null)
				{
					// The first access instantiates the prefab and parents it under the UI camera
					// chosen by GetMainUICamera.
					GameObject prefab = Utils.LoadAndInstantiate(PREFAB_PATH);
					Utils.PlaceUnderAndApplyLayer(prefab, GetMainUICamera().transform);

					_instance = prefab.GetComponent<TutorialArrow>();
				}

				return _instance;
			}
		}

		public void PointAt(TutorialElement element, UIWidget.Pivot pivot)
		{	
			PointAt(element.GetSpriteRect(), pivot);
		}

		public void PointAtCenter(UIWidget widget)
		{
			PointAt(widget, UIWidget.Pivot.Center);
		}

		public void PointAt(UIWidget widget, UIWidget.Pivot pivot)
		{
			_target = widget;
			_pivot = pivot;

			// The arrow's panel goes one above the target's panel so it draws on top of the
			// widget.
			_panel.depth = GetArrowDepth(widget);

			_camera = GetMainUICamera();

			Show();
		}

		public void Hide()
		{
			_alphaAnimation.Setup(_panel.alpha, 0f, 0f, 0.3f, EasingType.Linear);
			_alphaAnimation.onFinish = () => gameObject.SetActive(false);
			_alphaAnimation.Play();
		}

		void Awake()
		{
			_camera = GetMainUICamera();
			_panel = gameObject.GetComponent<UIPanel>();
			_panel.alpha = 0f;
			_transform = transform;

			_alphaAnimation = NGUITools.AddMissingComponent<UIAnimationAlphaPanel>(gameObject);
		}

		void Update()
		{
			if (_target == null)
			{
				// Until PointAt sets a target, the arrow neither moves nor turns.
				return;
			}

			//
			// Arrow position
			//

			var newPosition = (Vector3)GetPointPos(Utils.GetWidgetRect(_target), _pivot);

			_transform.position = Vector3.Lerp(_transform.position, newPosition, RealTime.deltaTime * ARROW_POSITION_DAMPING);

			//
			// Arrow rotation
			//

			var arrowViewportPosX = _camera.camera.WorldToViewportPoint(_transform.position).x;
			// The arrow's horizontal viewport position is passed so that a Center pivot picks its
			// side as the arrow crosses mid-screen.
			var angle = Mathf.LerpAngle(RotateTransform.localEulerAngles.z, PivotToAngle(_pivot, arrowViewportPosX), RealTime.deltaTime * ARROW_ROTATION_DAMPING);
			RotateTransform.localEulerAngles = new Vector3(0, 0, angle);
		}
		public void Activate()
		{
			
		}
		public void Deactivate()
		{
			
		}
		private void Show()
		{
			gameObject.SetActive(true);
			_alphaAnimation.Setup(_panel.alpha, 1.0f, 0f, 0.3f, EasingType.Linear);
			_alphaAnimation.onFinish = null;
			_alphaAnimation.Play();
		}

		private static int GetArrowDepth(UIWidget widget)
		{
			// Falls back to searching up from the widget's transform when the widget has no panel
			// assigned. Example: a panel depth of 5 yields arrow depth 6.
			var panel = widget.panel != null ? widget.panel : UIPanel.Find(widget.cachedTransform);
			var widgetDepth = panel.depth;

			return widgetDepth + 1;
		}

		private static Vector2 GetPointPos(Rect screenCoords, UIWidget.Pivot pivot)
		{
			var result = Vector2.zero;

			switch (pivot) 
			{
			case UIWidget.Pivot.TopLeft:
			{
				result = new Vector2(screenCoords.xMin, screenCoords.yMax);
				break;
			}
			case UIWidget.Pivot.Top:
			{
				result = new Vector2(screenCoords.center.x, screenCoords.yMax);
				break;
			}
			case UIWidget.Pivot.TopRight:
			{
				result = new Vector2(screenCoords.xMax, screenCoords.yMax);
				break;
			}
			case UIWidget.Pivot.BottomLeft:
			{
				result = new Vector2(screenCoords.xMin, screenCoords.yMin);
				break;
			}
			case UIWidget.Pivot.BottomRight:
			{
				result = new Vector2(screenCoords.xMax, screenCoords.yMin);
				break;
			}
			case UIWidget.Pivot.Center:
			{
				// Center targets the middle of the top edge, the same point as Top; only its angle
				// differs, through UpdateCenterPivot.
				result = new Vector2((screenCoords.xMin + screenCoords.xMax) / 2, screenCoords.yMax);
				break;
			}
			default:
			{
				// Left, Right and Bottom pivots are not handled here.
				Assertion.Fail("Unsupported pivot type: {0}", pivot);
				break;
			}
			}

			return result;
		}

		private static float PivotToAngle(UIWidget.Pivot pivot, float arrowViewportPosX)
		{
			pivot = UpdateCenterPivot(pivot, arrowViewportPosX);

			var pivotOffset = NGUIMath.GetPivotOffset(pivot);
			// GetPivotOffset gives 0 to 1 per axis, and subtracting 0.5 centres it. TopRight (1,1)
			// becomes (0.5,0.5), atan2(-0.5,-0.5) is -135 degrees, and subtracting 90 gives -225.
			pivotOffset.x -= 0.5f;
			pivotOffset.y -= 0.5f;

			return Mathf.Atan2(-pivotOffset.y, -pivotOffset.x) * Mathf.Rad2Deg - ARROW_INITIAL_ANGLE;
		}

		private static UICamera GetMainUICamera()
		{
			// A lone UI camera is used directly. Otherwise the first camera on the HUD layer is
			// returned, or null if none is.
			if (UICamera.list.size == 1)
			{
				return UICamera.list[0];
			}

			var hudLayer = LayerMask.NameToLayer("HUD");
			
			UICamera resultCamera = null;

			foreach (var camera in UICamera.list)
			{
				if (camera.gameObject.layer == hudLayer)
				{
					resultCamera = camera;
					break;
				}
			}

			return resultCamera;
		}

		private static UIWidget.Pivot UpdateCenterPivot(UIWidget.Pivot pivot, float arrowViewportPosX)
		{
			if (pivot == UIWidget.Pivot.Center)
			{
				// Left half of the viewport maps to TopRight and right half to TopLeft; only the
				// arrow's angle changes, not its position.
				if (arrowViewportPosX < 0.5f)
				{
					pivot = UIWidget.Pivot.TopRight;
				}
				else
				{
					pivot = UIWidget.Pivot.TopLeft;
				}
			}

			return pivot;
		}
	}
}
