/*
 * Drives the scrolling, pinch-zoomable campaign map: a prefab quad whose one material layers a
 * background, map, crosshairs, grid and scanner, each with its own speed. Press and drag events
 * from HostWidget feed a table of active touches. One pressed finger shows the finger scan and map
 * pointer; two or more stop map scrolling and drive pinch scaling. Each LateUpdate resizes
 * HostWidget's collider, pushes size, tiling and shift values to the material, then eases the
 * scale. Init supplies the view area those sizes depend on, and OnActivate/OnDeactivate bracket
 * each visit.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3 {
	public class CampaignMap : MonoBehaviourExt {
		public UIWidget HostWidget;
		public UIScrollView ScrollView;
		public CampaignSelection CampaignSelection;
		public PVECampaignScreen CampaignScreen;
		public FingerScan FingerScan;
		public MapPointer MapPointer;

		/// <summary>
		/// Per-layer parallax speeds passed to the shader. MapSpeed also sets the collider size,
		/// and both MapSpeed and BackgroundSpeed must be above zero for the size helpers'
		/// assertions.
		/// </summary>
		public float BackgroundSpeed;
		public float MapSpeed;
		public float CrosshairsSpeed;
		public float GridSpeed;
		/// <summary>
		/// Source image sizes in the same units as the view area. The map size sets how far the map
		/// can scroll; the background size is used only for its aspect ratio.
		/// </summary>
		public Vector2 BackgroundOriginalDimension;
		public Vector2 MapOriginalDimension;
		public float InterlaceHeight;

		public AnimationCurve ScannerIntensityCurve;

		UIDragScrollViewCustom _dragScrollView;
		Transform _scrollViewTransform;

		Object _mapAsset;
		/// <summary>
		/// Per-renderer material copy taken in Awake and destroyed in OnDestroy. Every frame's
		/// shader parameters are written to it.
		/// </summary>
		Material _material;
		Vector2 _viewArea;

		// touch id => local pos
		Dictionary<int, Vector2> _touchIdPos = new Dictionary<int, Vector2>();
		/// <summary>
		/// Finger distance seen on the previous pinch frame. Scaling uses only the change from it,
		/// so it is seeded when a second finger lands.
		/// </summary>
		float _lastTouchDist;

		/// <summary>
		/// Scale stays within 1 ± ScaleDelta. The outer ScaleElasticDelta band resists pinching,
		/// and the map springs back out of it once the fingers lift.
		/// </summary>
		public float ScaleDelta = 0.2f;
		public float ScaleElasticDelta = 0.1f;
		public float ScaleElasticFactor = 2.0f;
		public float ScaleFactor = 0.0005f;
		public float ScaleDamping = 5.0f;
		public float ScannerVelocity = 1.0f;

		/// <summary>
		/// Scale the map eases back to when fewer than two fingers touch. Pinching moves it within
		/// 1 ± (ScaleDelta - ScaleElasticDelta).
		/// </summary>
		float _defaultScale = 1.0f;
		/// <summary>
		/// Counts down from MAP_AUTOSCALE_DELAY after activation. While it is high, easing back to
		/// the default scale is held off.
		/// </summary>
		float _mapAutoScaleDelay;
		float MAP_AUTOSCALE_DELAY = 1.0f; // delay before auto scaling

		public System.Action<bool> OnPress;

		// extern

		// call once
		public void Init(Vector2 viewArea) {
			_viewArea = viewArea;
		}

		// internal

		void Awake() {
			var mapGo = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/CampaignMapPrefab");
			Utils.PlaceUnder(mapGo, transform);
			// These dimensions equal the textureSize used in UpdateMaterial, so every tiling value
			// is computed against the quad's real size.
			mapGo.transform.localScale = new Vector3(4096.0f, 2048.0f, 1.0f); // special case
			_material = mapGo.GetComponentsInChildren<Renderer>()[0].material;

			_scrollViewTransform = ScrollView.transform;

			var listener = UIEventListener.Get(HostWidget.gameObject);
			listener.onPress += OnMapPress;
			listener.onDrag += OnMapDrag;

			_dragScrollView = HostWidget.gameObject.GetComponent<UIDragScrollViewCustom>();
		}

		void OnDestroy() {
			Destroy(_material);
			Resources.UnloadUnusedAssets();
		}

		public void OnActivate() {
			_dragScrollView.Reset();
			_material.shader.maximumLOD = Env.qualitySettings.Quality.currentQuality.campaignMapLod;

			if (ScreensManager.Instance != null) {
				ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
			}

			ToggleFingerScan(false);
			ToggleMapPointer(false, null);
			ToggleMultiTouch(true);

			// The setter clamps this to 1 - ScaleDelta (0.8 by default), so the map opens zoomed
			// out and then eases to the default scale once the delay runs out.
			mapScale = 0.5f;
			_mapAutoScaleDelay = MAP_AUTOSCALE_DELAY;
		}

		public void OnDeactivate() {
			ToggleMultiTouch(false);
		}

		/// <summary>
		/// LateUpdate runs after every Update, so sizes and the camera shift are read after the
		/// scroll view has moved this frame, and only then is the scale eased.
		/// </summary>
		void LateUpdate() {
			UpdateMaterial();
			UpdateScaling();
		}

		void OnMapPress(GameObject host, bool pressed) {
			OnPress.InvokeEvent(pressed);

			// Converts the touch's screen position to a world position through the viewport space
			// of the UI camera that raised the event.
			var worldPos = UICamera.currentCamera.ViewportToWorldPoint(UICamera.currentCamera.ScreenToViewportPoint(UICamera.currentTouch.pos));
			UpdateFingerPos(UICamera.currentTouchID, pressed, worldPos);
		}

		void OnMapDrag(GameObject host, Vector2 delta) {
			var worldPos = UICamera.currentCamera.ViewportToWorldPoint(UICamera.currentCamera.ScreenToViewportPoint(UICamera.currentTouch.pos));
			UpdateFingerPos(UICamera.currentTouchID, true, worldPos);
		}

		void ToggleMultiTouch(bool toggle) {
			var uiCamera = UICamera.FindCameraForLayer(gameObject.layer);
			if (uiCamera != null) {
				uiCamera.allowMultiTouch = toggle;
			}
		}

		void ToggleFingerScan(bool toggle) {
			FingerScan.Toggle(toggle);
		}

		void ToggleMapPointer(bool toggle, Vector3? pos) {
			MapPointer.Toggle(toggle, pos != null ? MapPointer.transform.parent.InverseTransformPoint(pos.Value) : Vector3.zero);
		}

		public void ResetScale() {
			_defaultScale = 1.0f;
		}

		void UpdateFingerPos(int touchId, bool pressed, Vector3 worldPos) {
			if (pressed) {
				var localPos = transform.parent.InverseTransformPoint(worldPos); // in case of map scaling

				// do not reset start pinch dist when first finger is released
				if (!_touchIdPos.ContainsKey(touchId) && _touchIdPos.Count == 1) {
					// A second finger arriving starts the pinch from the current distance, so the
					// first scaling frame has no jump.
					_lastTouchDist = Vector2.Distance(_touchIdPos.Values.First(), localPos);
				}

				_touchIdPos[touchId] = localPos;
			} else {
				_touchIdPos.Remove(touchId);
			}

			// With two or more fingers down the map stops scrolling so the pinch only zooms. The
			// scan effect and the pointer show only for a single pressed finger, and a release
			// hides both.
			bool isMultiTouch = _touchIdPos.Count > 1;
			CampaignScreen.ToggleMapScroll(!isMultiTouch, this);

			ToggleFingerScan(pressed && !isMultiTouch);
			ToggleMapPointer(pressed && !isMultiTouch, worldPos);
		}

		void UpdateScaling() {
			float realDeltaTime = Mathf.Clamp(RealTime.deltaTime, 0, 0.2f); // it must cuz we need smooth gliding not depends on fps
			if (_mapAutoScaleDelay > 0) {
				_mapAutoScaleDelay -= realDeltaTime;
			}

			// The pinch uses the first two stored finger positions; any further fingers are
			// ignored.
			if (_touchIdPos.Count >= 2) {
				var worldPos = _touchIdPos.Values.ToList();
				float dist = Vector2.Distance(worldPos[0], worldPos[1]);
				float deltaDist = dist - _lastTouchDist;
				_lastTouchDist = dist;

				// Each unit of distance change moves the scale by ScaleFactor, divided by up to 1
				// + ScaleElasticFactor inside the elastic band. With the defaults, a 100 unit
				// spread adds 0.05 near scale 1 but only about 0.017 once |1 - scale| reaches 0.2.
				mapScale += (deltaDist * ScaleFactor) / (1 + ScaleElasticFactor * Mathf.InverseLerp(ScaleDelta - ScaleElasticDelta, ScaleDelta, Mathf.Abs(1.0f - mapScale)));
				// Releasing the pinch returns the map to this value, so a scale pushed into the
				// elastic band (past 0.9 or 1.1 by default) springs back to the band's edge.
				_defaultScale = Mathf.Clamp(mapScale, 1.0f - ScaleDelta + ScaleElasticDelta, 1.0f + ScaleDelta - ScaleElasticDelta);
			} else {
				// The lerp rate grows from zero to full as the activation delay runs out.
				// InverseLerp clamps negative delays to 1, so afterwards the rate is realDeltaTime
				// * ScaleDamping.
				mapScale = Mathf.Lerp(mapScale, _defaultScale, realDeltaTime * ScaleDamping * Mathf.InverseLerp(MAP_AUTOSCALE_DELAY, 0, _mapAutoScaleDelay));
			}
		}

		float mapScale {
			get { return transform.localScale.x; }

			set {
				// Uniform scale, hard-clamped to 1 ± ScaleDelta whatever value the caller passes.
				var clampedScale = Mathf.Clamp(value, 1.0f - ScaleDelta, 1.0f + ScaleDelta);
				transform.localScale = new Vector3(clampedScale, clampedScale, clampedScale);
			}
		}

		void UpdateMaterial() {
			Vector2 textureSize = new Vector2(4096.0f, 2048.0f); // for tiled textures
			// HostWidget is resized every frame, so the drag area follows the current view area
			// and map speed.
			Vector2 colliderSize = GetColliderSize(_viewArea, MapOriginalDimension, MapSpeed);

			HostWidget.width = Mathf.CeilToInt(colliderSize.x);
			HostWidget.height = Mathf.CeilToInt(colliderSize.y);
			HostWidget.ResizeCollider();

			Vector2 backgroundSize = GetImageSize(_viewArea, colliderSize, BackgroundSpeed);
			// Grows one side of the background so it keeps the source aspect ratio without
			// shrinking either side.
			backgroundSize = ScaleUpToAspect(backgroundSize, BackgroundOriginalDimension.x / BackgroundOriginalDimension.y);

			CampaignSelection.SetLinesSizes(GetImageSize(_viewArea, colliderSize, MapSpeed));

			// background
			_material.SetVector("Background_ST", new Vector2(textureSize.x / backgroundSize.x, textureSize.y / backgroundSize.y));
			_material.SetVector("BackgroundSpeed", BackgroundSpeed * Vector2.one);

			// map
			_material.SetVector("MapSpeed", MapSpeed * Vector2.one);

			// crosshairs
			SetTiledTextureParameters("Crosshairs", textureSize);
			_material.SetVector("CrosshairsSpeed", CrosshairsSpeed * Vector2.one);
	
			// grid
			SetTiledTextureParameters("Grid", textureSize);
			_material.SetVector("GridSpeed", GridSpeed * Vector2.one);

			// scanner
			var scannerTex = _material.GetTexture("Scanner");
			// The scanner spans the full height, so its x tiling keeps the texture's own aspect. A
			// 512x1024 texture becomes 1024 wide at height 2048, giving 4096 / 1024 = 4 repeats.
			_material.SetVector("Scanner_ST", new Vector2(textureSize.x / (scannerTex.width * textureSize.y / scannerTex.height), 1));
			// The scanner offset wraps into 0..1 and completes one sweep every 1 / ScannerVelocity
			// seconds of game time.
			_material.SetVector("ScannerPos", new Vector2(Mathf.Repeat(Time.time * ScannerVelocity, 1.0f), 0.0f));
			_material.SetFloat("ScannerIntensity", ScannerIntensityCurve.Evaluate(Time.time));

			// interlacing
			_material.SetFloat("InterlaceLines", textureSize.y / InterlaceHeight);

			// camera shift
			Vector2 shift = _scrollViewTransform.localPosition;
			shift.x /= textureSize.x;
			shift.y /= textureSize.y;
			_material.SetVector("CameraShift", shift);
		}

		Vector2 GetColliderSize(Vector2 viewArea, Vector2 mainImageSize, float speed) {
			Assertion.Check(speed > 0);
			// The collider is the view area plus the map's overflow divided by its speed, so
			// scrolling across the collider moves the map exactly to its edges. For a 1000x600
			// view, a 3000x1800 map and speed 2: (2000,1200)/2 + (1000,600) = 2000x1200.
			return (mainImageSize - viewArea) / speed + viewArea;
		}

		Vector2 GetImageSize(Vector2 viewArea, Vector2 colliderSize, float speed) {
			Assertion.Check(speed > 0);
			if (speed < 1) {
				// Below speed 1 the result is speed times the collider plus (speed + 1) view
				// areas. From speed 1 up it is speed times the collider plus two view areas. For
				// view 1000 and collider 2000, speed 0.5 gives 2500 and speed 2 gives 8000.
				return speed * colliderSize + (speed + 1) * viewArea;
			} else {
				return speed * (2 * viewArea + colliderSize);
			}
		}

		/// <summary>
		/// The result never shrinks: for 2000x1000 with aspect 1.5 (the source aspect is 2), y
		/// grows to 2000 / 1.5 ≈ 1333.
		/// </summary>
		Vector2 ScaleUpToAspect(Vector2 target, float aspect) {
			var result = target;
			var srcAspect = result.x / result.y;
			if (aspect > srcAspect) {
				result.x = result.y * aspect;
			} else if (aspect < srcAspect) {
				result.y = result.x / aspect;
			}
			return result;
		}

		void SetTiledTextureParameters(string name, Vector2 mainImageSize) {
			var tex = _material.GetTexture(name);
			Vector2 size = new Vector2(tex.width, tex.height);
			// Repeats needed to cover the main image, for example 4096 / 256 = 16 across, written
			// to the texture's _ST property.
			_material.SetVector(name + "_ST", new Vector2(mainImageSize.x / size.x, mainImageSize.y / size.y));
		}
	}
}
