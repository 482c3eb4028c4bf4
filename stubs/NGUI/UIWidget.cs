// Stand-in for NGUI: UIWidget, a rectangle with size, depth, colour and pivot (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public Vector4 drawRegion = new Vector4(0f, 0f, 1f, 1f);
	public UIDrawCall drawCall;

	int mWidth = 100;
	int mHeight = 100;
	UIPanel mPanel;
	Material mMaterial;
	Texture mTexture;
	Shader mShader;

	public int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, minWidth); MarkAsChanged(); }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, minHeight); MarkAsChanged(); }
	}

	public virtual int minWidth { get { return 2; } }

	public virtual int minHeight { get { return 2; } }

	public virtual Vector4 border { get { return Vector4.zero; } }

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(pivot); } }

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public float finalAlpha
	{
		get { return panel != null ? alpha * panel.finalAlpha : alpha; }
	}

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = UIPanel.Find(cachedTransform);
			return mPanel;
		}
		set { mPanel = value; }
	}

	public virtual Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public virtual Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (material != null ? material.mainTexture : null); }
		set { mTexture = value; }
	}

	public virtual Shader shader
	{
		get { return mShader != null ? mShader : (material != null ? material.shader : null); }
		set { mShader = value; }
	}

	/// <summary>
	/// Empty here, so the size setters and UIPanel.Refresh flag nothing; in NGUI this marks the
	/// widget for rebuilding.
	/// </summary>
	public virtual void MarkAsChanged()
	{
	}

	public UIPanel CreatePanel()
	{
		// Only looks up the parent panel, with no started, enabled or active check; NGUI also adds
		// the widget to that panel.
		mPanel = UIPanel.Find(cachedTransform);
		MarkAsChanged();
		return mPanel;
	}

	public void RemoveFromPanel()
	{
		mPanel = null;
		drawCall = null;
	}

	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public Vector3[] GetSides(Transform relativeTo)
	{
		Vector3[] c = localCorners;
		var sides = new[]
		{
			Vector3.Lerp(c[0], c[1], 0.5f),
			Vector3.Lerp(c[1], c[2], 0.5f),
			Vector3.Lerp(c[2], c[3], 0.5f),
			Vector3.Lerp(c[3], c[0], 0.5f),
		};
		for (int i = 0; i < 4; ++i)
		{
			sides[i] = cachedTransform.TransformPoint(sides[i]);
			if (relativeTo != null) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
		}
		return sides;
	}

	public void ResizeCollider()
	{
		var box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector3[] c = localCorners;
		box.center = Vector3.Lerp(c[0], c[2], 0.5f);
		box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}
