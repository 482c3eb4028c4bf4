// Stand-in for NGUI: UICamera, the event camera. Nothing is ray-cast: the host delivers input to a GameObject with
// Press/Click (or raw Notify), and the messages reach its components as in NGUI (OnPress, OnClick, OnSelect).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
	}

	public static BetterList<UICamera> list = new BetterList<UICamera>();
	public static Camera currentCamera;
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject selectedObject;

	public bool allowMultiTouch = true;
	public int eventReceiverMask = -1;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void Awake() { if (!list.Contains(this)) list.Add(this); }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void OnDestroy() { list.Remove(this); }

	public static UICamera FindCameraForLayer(int layer)
	{
		foreach (UICamera cam in list)
		{
			Camera c = cam.cachedCamera;
			if (c != null && (c.cullingMask & (1 << layer)) != 0) return cam;
		}
		return null;
	}

	public static bool IsInteractive(GameObject go)
	{
		if (!NGUITools.GetActive(go)) return false;
		var c = go.GetComponent<Collider>();
		if (c != null && !c.enabled) return false;
		var b = go.GetComponent<UIButton>();
		return b == null || b.isEnabled;
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	static void SetTouch(GameObject go, Vector2? pos, int touchID)
	{
		if (currentTouch == null || currentTouchID != touchID) currentTouch = new MouseOrTouch();
		currentTouchID = touchID;
		currentTouch.lastPos = currentTouch.pos;
		currentTouch.pos = pos ?? currentTouch.pos;
		currentTouch.delta = currentTouch.pos - currentTouch.lastPos;
		lastTouchPosition = currentTouch.pos;
		UICamera cam = FindCameraForLayer(go.layer);
		if (cam == null && list.size > 0) cam = list[0];
		if (cam != null) currentCamera = cam.cachedCamera;
	}

	public static bool Press(GameObject go, bool pressed, Vector2? pos = null, int touchID = 0)
	{
		if (pressed ? !IsInteractive(go) : !NGUITools.GetActive(go)) return false;
		SetTouch(go, pos, touchID);
		if (pressed)
		{
			if (selectedObject != go)
			{
				GameObject old = selectedObject;
				selectedObject = go;
				if (old != null) Notify(old, "OnSelect", false);
				Notify(go, "OnSelect", true);
			}
		}
		Notify(go, "OnPress", pressed);
		return true;
	}

	public static bool Click(GameObject go, Vector2? pos = null, int touchID = 0)
	{
		if (!Press(go, true, pos, touchID)) return false;
		Press(go, false, pos, touchID);
		// OnClick follows every accepted press and release while the object stays interactive,
		// whereas NGUI withholds it when the touch was dragged past its threshold or released over
		// another object.
		if (IsInteractive(go)) Notify(go, "OnClick", null);
		return true;
	}
}
