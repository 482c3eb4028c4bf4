/*
 * Apply adds Depth to the UIWidget depth of this object and of every descendant, so each call
 * shifts them again.
 */
using UnityEngine;

[ExecuteInEditMode]

public class WidgetDepthSetter : MonoBehaviour {

	[SerializeField]
	public int Depth = 0;

	public void Apply() {
		ApplyTo(transform, Depth);
	}

	void ApplyTo(Transform parent, int depth) {
		var widget = parent.GetComponent<UIWidget>();
		if (widget != null) {
			widget.depth += depth;
		}
		// A descendant with its own setter adds its Depth on top, e.g. 2 here and 3 on a child
		// gives +5 across that child's subtree.
		foreach (Transform child in parent) {
			var d = depth;
			var setter = child.GetComponent<WidgetDepthSetter>();
			if (setter != null) {
				d += setter.Depth;
			}
			ApplyTo(child, d);
		}
	}
}
