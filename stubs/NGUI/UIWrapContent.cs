// Stand-in for NGUI: UIWrapContent, which orders the children of an endless scroll view and spaces them evenly; as the
// scroll view moves, a child that leaves one end of the panel's clip region comes back in at the other end.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	bool Horizontal()
	{
		var sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		return sv == null || sv.movement != UIScrollView.Movement.Vertical;
	}

	public void SortBasedOnScrollMovement()
	{
		bool horizontal = Horizontal();
		var children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i) children.Add(transform.GetChild(i));
		if (horizontal) children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));

		for (int i = 0; i < children.Count; ++i)
		{
			Vector3 p = children[i].localPosition;
			if (horizontal) p.x = i * itemSize;
			else p.y = -i * itemSize;
			children[i].localPosition = p;
		}
	}

	void LateUpdate()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null || transform.childCount == 0) return;
		bool horizontal = Horizontal();
		Vector4 clip = panel.finalClipRegion;
		Vector3 center = transform.InverseTransformPoint(panel.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f)));
		float extents = itemSize * transform.childCount * 0.5f;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			Vector3 p = child.localPosition;
			float distance = horizontal ? p.x - center.x : p.y - center.y;
			if (distance < -extents) distance = extents * 2f;
			else if (distance > extents) distance = -extents * 2f;
			else continue;
			if (horizontal) p.x += distance;
			else p.y += distance;
			child.localPosition = p;
		}
	}
}
