// Stand-in for NGUI: UIAnchor, the legacy anchor keeping its pixel offset.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	/// <summary>
	/// Holds the offset only; NGUI's UIAnchor also moves the object.
	/// </summary>
	public Vector2 pixelOffset = Vector2.zero;
}
