/*
 * Moves the direct children of this object so that the combined bounds of its child UIWidgets are
 * centred on its origin, on the chosen axes. Center builds those bounds, then adds one shared
 * offset to every child. It runs by itself in the first LateUpdate and can also be called
 * directly.
 */
using UnityEngine;

public class WidgetsCenterer : MonoBehaviour
{
	public bool Horizontal;
	public bool Vertical;

	public bool WithInactive;

	public void Center()
	{
		// With neither axis chosen there is nothing to do.
		if (!Horizontal && !Vertical)
		{
			return;
		}

		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		Vector4 border = Vector4.zero;

		foreach (UIWidget widget in widgets)
		{
			if (!WithInactive && !widget.gameObject.activeInHierarchy)
			{
				continue;
			}

			Vector4 widgetBorder = GetWidgetBorder(widget);
			// The first widget counted sets the starting bounds. Later widgets widen them: x and w
			// keep minima, y and z keep maxima.
			if (border == Vector4.zero)
			{
				border = widgetBorder;
				continue;
			}

			border.x = Mathf.Min(border.x, widgetBorder.x);
			border.y = Mathf.Max(border.y, widgetBorder.y);
			border.z = Mathf.Max(border.z, widgetBorder.z);
			border.w = Mathf.Min(border.w, widgetBorder.w);
		}

		Vector3 offset = Vector3.zero;
		if (Horizontal)
		{
			// Shifts by minus the midpoint of the two sides. For example, sides of -100 and 300
			// give an offset of -100, so the span becomes -200 to 200.
			offset.x = -(border.x + border.z) / 2;
		}

		if (Vertical)
		{
			offset.y = -(border.y + border.w) / 2;
		}

		// Only direct children move, each by the same offset in this object's local space, because
		// GetSides was measured relative to this transform.
		foreach (Transform child in  transform)
		{
			Vector3 pos = child.localPosition;
			pos += offset;
			child.localPosition = pos;
		}
	}

	private void LateUpdate()
	{
		Center();
		// Disabling itself makes the automatic centring happen only once.
		enabled = false;
	}

	private Vector4 GetWidgetBorder(UIWidget widget)
	{
		return new Vector4(widget.GetSides(transform)[0].x, widget.GetSides(transform)[1].y, widget.GetSides(transform)[2].x, widget.GetSides(transform)[3].y);
	}
}
