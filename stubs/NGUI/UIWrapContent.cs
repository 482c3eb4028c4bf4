// Stand-in for NGUI: UIWrapContent, which orders the children of an endless scroll view and spaces them evenly.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;

	public void SortBasedOnScrollMovement()
	{
		var sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		bool horizontal = sv == null || sv.movement != UIScrollView.Movement.Vertical;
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
}
