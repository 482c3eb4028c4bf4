// Stand-in for NGUI: UIPanel, the container of widgets with alpha, depth and a clip region.
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		/// <summary>
		/// Only None exists in this stub, so GetViewSize always returns the screen size; NGUI has
		/// further clipping modes.
		/// </summary>
		None,
	}

	public int depth;
	public Clipping clipping = Clipping.None;
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;
	public bool widgetsAreStatic;

	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public float finalAlpha
	{
		get
		{
			UIPanel parent = transform.parent != null ? Find(transform.parent) : null;
			return parent != null ? mAlpha * parent.finalAlpha : mAlpha;
		}
	}

	public Vector4 finalClipRegion
	{
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
	}

	public Vector2 GetViewSize()
	{
		return clipping != Clipping.None ? new Vector2(baseClipRegion.z, baseClipRegion.w) : new Vector2(Screen.width, Screen.height);
	}

	public float height { get { return baseClipRegion.w; } }

	public void Refresh()
	{
		foreach (var w in GetComponentsInChildren<UIWidget>(true)) w.MarkAsChanged();
	}

	public static UIPanel Find(Transform trans)
	{
		return NGUITools.FindInParents<UIPanel>(trans);
	}
}
