// Stand-in for NGUI: UIEventListener, turning the input messages a GameObject receives into delegates.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	/// <summary>
	/// Relays click, press, select and drag only; NGUI also relays hover, scroll and key.
	/// </summary>
	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public VectorDelegate onDrag;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }

	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		return NGUITools.AddMissingComponent<UIEventListener>(go);
	}
}
