// Stand-in for NGUI: UITable, which lays out its active children in rows and columns sized by their widgets.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	/// <summary>
	/// Children always go downward in sibling order, while NGUI's UITable can also lay rows upward
	/// and sort them.
	/// </summary>
	public void Reposition()
	{
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
		}

		int cols = columns > 0 ? columns : Mathf.Max(1, children.Count);
		int rows = (children.Count + cols - 1) / cols;
		var bounds = new Bounds[children.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[rows];
		for (int i = 0; i < children.Count; ++i)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}

		float y = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < children.Count; ++c)
			{
				int i = r * cols + c;
				Vector3 p = children[i].localPosition;
				p.x = x + padding.x - bounds[i].min.x;
				p.y = y - padding.y - bounds[i].max.y;
				children[i].localPosition = p;
				x += colWidth[c] + padding.x * 2f;
			}
			y -= rowHeight[r] + padding.y * 2f;
		}
	}
}
