// Stand-in for NGUI: UIButton, whose isEnabled switches its collider (a disabled button receives no input).
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			var c = GetComponent<Collider>();
			// No collider counts as enabled here; NGUI reports false.
			return c == null || c.enabled;
		}
		set
		{
			var c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			else enabled = value;
		}
	}
}
