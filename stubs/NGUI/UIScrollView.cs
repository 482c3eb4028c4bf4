// Stand-in for NGUI: UIScrollView, UIDragScrollView and SpringPanel — content moved inside a panel's clip region by drags.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public bool restrictWithinPanel = true;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public Vector3 currentMomentum = Vector3.zero;

	bool mPressed;
	UIPanel mPanel;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	public bool shouldMoveHorizontally { get { return canMoveHorizontally && bounds.size.x > ViewSize().x; } }

	public bool shouldMoveVertically { get { return canMoveVertically && bounds.size.y > ViewSize().y; } }

	Vector2 ViewSize()
	{
		return panel != null ? new Vector2(panel.baseClipRegion.z, panel.baseClipRegion.w) : Vector2.zero;
	}

	void ViewRect(out Vector2 min, out Vector2 max)
	{
		Vector4 r = panel != null ? panel.finalClipRegion : Vector4.zero;
		min = new Vector2(r.x - r.z * 0.5f, r.y - r.w * 0.5f);
		max = new Vector2(r.x + r.z * 0.5f, r.y + r.w * 0.5f);
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
	}

	Vector3 Restrict(Vector3 offset)
	{
		if (!canMoveHorizontally) offset.x = 0f;
		if (!canMoveVertically) offset.y = 0f;
		offset.z = 0f;
		return offset;
	}

	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector2 min, max;
		ViewRect(out min, out max);
		Vector3 offset = Restrict(new Vector3(Constrain(b.min.x, b.max.x, min.x, max.x), Constrain(b.min.y, b.max.y, min.y, max.y)));
		if (offset.sqrMagnitude < 0.0001f) return false;
		// instant is ignored: the offset always applies at once, whereas NGUI can spring it into
		// place through SpringPanel when instant is false.
		MoveRelative(offset);
		currentMomentum = Vector3.zero;
		UpdateScrollbars(false);
		return true;
	}

	static float Constrain(float contentMin, float contentMax, float viewMin, float viewMax)
	{
		if (contentMax - contentMin > viewMax - viewMin)
		{
			if (contentMin > viewMin) return viewMin - contentMin;
			if (contentMax < viewMax) return viewMax - contentMax;
		}
		else
		{
			if (contentMin < viewMin) return viewMin - contentMin;
			if (contentMax > viewMax) return viewMax - contentMax;
		}
		return 0f;
	}

	public void DisableSpring()
	{
		var sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	public void ResetPosition()
	{
		Bounds b = bounds;
		Vector2 min, max;
		ViewRect(out min, out max);
		Vector2 po = NGUIMath.GetPivotOffset(contentPivot);
		float x = Mathf.Lerp(min.x, max.x, po.x) - Mathf.Lerp(b.min.x, b.max.x, po.x);
		float y = Mathf.Lerp(min.y, max.y, po.y) - Mathf.Lerp(b.min.y, b.max.y, po.y);
		MoveRelative(Restrict(new Vector3(x, y)));
		currentMomentum = Vector3.zero;
		UpdateScrollbars(false);
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		// recalculateBounds is ignored since bounds are recomputed on every read here; NGUI caches
		// them.
		Bounds b = bounds;
		Vector2 min, max;
		ViewRect(out min, out max);
		if (horizontalScrollBar != null) horizontalScrollBar.value = DragAmount(b.min.x, b.max.x, min.x, max.x);
		if (verticalScrollBar != null) verticalScrollBar.value = 1f - DragAmount(b.min.y, b.max.y, min.y, max.y);
	}

	static float DragAmount(float contentMin, float contentMax, float viewMin, float viewMax)
	{
		float range = (contentMax - contentMin) - (viewMax - viewMin);
		return range > 0.001f ? Mathf.Clamp01((viewMin - contentMin) / range) : 0f;
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Bounds b = bounds;
		Vector2 min, max;
		ViewRect(out min, out max);
		float dx = Mathf.Lerp(b.min.x, b.max.x - (max.x - min.x), x) - min.x;
		float dy = Mathf.Lerp(b.max.y, b.min.y + (max.y - min.y), y) - max.y;
		MoveRelative(Restrict(new Vector3(-dx, -dy)));
		if (updateScrollbars) UpdateScrollbars(false);
	}

	public void UpdatePosition()
	{
		float x = horizontalScrollBar != null ? horizontalScrollBar.value : 0f;
		float y = verticalScrollBar != null ? verticalScrollBar.value : 0f;
		SetDragAmount(x, y, false);
	}

	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		mPressed = pressed;
		if (pressed)
		{
			currentMomentum = Vector3.zero;
			DisableSpring();
		}
		else if (restrictWithinPanel && panel != null && panel.clipping != UIPanel.Clipping.None)
		{
			// Not reached in this stub, as UIPanel.Clipping has only None; in NGUI a clipped panel
			// pulls the content back inside on release.
			RestrictWithinBounds(true);
		}
	}

	public void Drag()
	{
		if (!enabled || !mPressed || UICamera.currentTouch == null) return;
		// The touch delta is used directly as a local offset, with no projection onto the panel
		// plane as NGUI does; currentMomentum only records it, and nothing here keeps scrolling
		// after release.
		Vector3 offset = Restrict(new Vector3(UICamera.currentTouch.delta.x, UICamera.currentTouch.delta.y));
		currentMomentum = offset;
		MoveRelative(offset);
		UpdateScrollbars(false);
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && NGUITools.GetActive(this)) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && NGUITools.GetActive(this)) scrollView.Drag();
	}
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update()
	{
		var sv = GetComponent<UIScrollView>();
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
		if ((after - target).sqrMagnitude < 0.01f)
		{
			after = target;
			enabled = false;
		}
		if (sv != null) sv.MoveRelative(after - before);
		else transform.localPosition = after;
	}
}
