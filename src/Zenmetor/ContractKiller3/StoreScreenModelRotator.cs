/*
 * Displays a store item's 3D model that spins by itself and can be turned by dragging. Init loads
 * a prefab, moves the children of its rotation pivot and of an optional StaticPivot under this
 * object's own pivots, destroys the emptied instance, and starts the show animation and, if
 * enabled, autorotation toward 180 degrees. Update either eases toward the autorotation target or
 * keeps spinning in the last drag direction, at a speed that decays from the last drag speed
 * toward the configured auto speed. Both pivots are hidden while any dialog is open.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenModelRotator : MonoBehaviour,
		Message.ISubscriber,
		MessageDialogsSetVisibility.ISubscriber
	{
		public Transform RotationPivot;
		public Transform StaticPivot;
		
		public float DragRotateSpeedY = 1f;
		public float DragRotateSpeedX = 1f;
		public float MaxDragRotateSpeedX = 12f;
		
		public float RightPanelWidth;
		
		public bool AutorotationEnabled = true;
		public float AutorotationDamping = 3.0f;
		
		public Zenmetor.UIAnimation.UIAnimation ShowAnimation;

		private StoreWeaponModel _model;
		
		private float _autoRotateSpeed;
		private float _stopAcceleration;
		private bool _pressed;
		private float _lastRotateSpeed;
		private float _lastTouchSign;
		private float _lastTouchTime;
		private bool _autorotation;
		private Quaternion _autorotationAngle;
		
		private void Awake()
		{
			_autoRotateSpeed = Env.play.reference.GetFloat("store_auto_rotate_speed");
			_stopAcceleration = Env.play.reference.GetFloat("store_stop_acceleration_speed");
			
			_pressed = false;

			// Centres the object in the width left of the right panel and scales it to that width.
			// For example, a screen 1024 wide and a panel 300 wide give x = 362 and a scale of
			// 724.
			var width = Utils.GetWidth() - RightPanelWidth;
			transform.localPosition = new Vector3(width/2, transform.localPosition.y, transform.localPosition.z);
			transform.localScale = new Vector3(width, transform.localScale.y, transform.localScale.z);
			
			// Idle spinning starts in the negative direction at the configured auto speed.
			_lastTouchSign = -1;
			_lastRotateSpeed = _autoRotateSpeed;
			
			ShowAnimation.SetSkipFrame(2);
		}

		private void Start()
		{
			GameMessenger.Get<MessageDialogsSetVisibility>().Subscribe(this);
		}

		private void Update()
		{
			if (_pressed == false)
			{
				_lastRotateSpeed = Mathf.Lerp(_lastRotateSpeed, _autoRotateSpeed, _stopAcceleration * Time.deltaTime);
				
				// Autorotation waits until the show animation has stopped or passed 70 percent.
				if (_autorotation && (!ShowAnimation.isPlaying || ShowAnimation.factor > 0.7f))
				{
					RotationPivot.localRotation = Quaternion.Lerp(RotationPivot.localRotation, _autorotationAngle, Time.deltaTime * AutorotationDamping);
					// Autorotation ends once the pivot is within 0.01 degrees of the target.
					_autorotation = Mathf.Abs(Quaternion.Angle(RotationPivot.localRotation, _autorotationAngle)) > 0.01f;
				}
				else
				{
					var angle = _lastTouchSign * _lastRotateSpeed * Time.deltaTime;
					RotationPivot.Rotate(Vector3.up, angle);
				}
			}
		}
		
		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
		
		public void Init(string modelPath)
		{
			Clear();
			
			var modelObject = Utils.LoadAndInstantiate(modelPath);
			_model = modelObject.GetComponent<StoreWeaponModel>();
			foreach (Transform child in _model.RotationPivot)
			{
				Utils.PlaceUnder(child.gameObject, RotationPivot);
			}

			var staticRotation = _model.transform.FindChild("StaticPivot");
			if (staticRotation != null)
			{
				foreach (Transform child in staticRotation)
				{
					Utils.PlaceUnder(child.gameObject, StaticPivot);
				}
			}
			
			// The children were already moved out, so destroying the instance leaves them in place
			// under this object's pivots.
			Destroy(modelObject);
			ShowAnimation.ForcePlay();
			if (AutorotationEnabled)
			{
				SetAutorotation(new Vector3(0, 180, 0));
			}
			RefreshModelVisibility();
		}
		
		public void Clear()
		{
			RotationPivot.DestroyChilds();
			StaticPivot.DestroyChilds();
			_model = null;
		}

		private void OnPress(bool isPressed)
		{
			_pressed = isPressed;
			if (_pressed)
			{
				_lastTouchTime = Time.time;
				_lastRotateSpeed = _autoRotateSpeed;
			}
		}

		private void OnDrag(Vector2 delta)
		{
			_autorotation = false;
			
			_lastTouchSign = -Mathf.Sign(delta.x);
			float rotateValue = Mathf.Abs(delta.x * DragRotateSpeedX);
			// Each drag event turns the model by at most MaxDragRotateSpeedX times deltaTime; with
			// 12 at 60 fps, that is about 0.2 degrees.
			rotateValue = Mathf.Clamp(rotateValue, 0, MaxDragRotateSpeedX*Time.deltaTime);
			
		    RotationPivot.Rotate(Vector3.up, _lastTouchSign * rotateValue);
			
			// The speed is the degrees turned divided by the time since the last touch, capped at
			// 100. About 0.2 degrees over 0.0167 s gives about 12, which Update then eases back
			// toward the auto speed after release.
			_lastRotateSpeed = Mathf.Clamp(rotateValue/(Time.time - _lastTouchTime), 0, 100);
			_lastTouchTime = Time.time;
		}

		public void OnDialogsSetVisibility()
		{
			RefreshModelVisibility();
		}

		private void RefreshModelVisibility()
		{
			var dialogVisibility = !Singleton.Instance.AreAnyDialogs();
			RotationPivot.gameObject.SetActive(dialogVisibility);
			StaticPivot.gameObject.SetActive(dialogVisibility);
			if (dialogVisibility)
			{
				// When shown again, the children are put back on the Default layer.
				NGUITools.SetChildLayer(RotationPivot, LayerMask.NameToLayer("Default"));
				NGUITools.SetChildLayer(StaticPivot, LayerMask.NameToLayer("Default"));
			}
		}
		
		public void SetAutorotation(Vector3 angle)
		{
			_autorotationAngle = Quaternion.Euler(angle);
			_autorotation = true;
		}
	}
}
