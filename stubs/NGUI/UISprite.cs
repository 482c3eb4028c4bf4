// Stand-in for NGUI: UISprite, UISpriteData and UIAtlas — a widget naming a sprite of an atlas.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
	public string name = "";
	public int width;
	public int height;
	public int borderLeft;
	public int borderRight;
	public int borderTop;
	public int borderBottom;
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		return string.IsNullOrEmpty(name) ? null : spriteList.Find(s => s.name == name);
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";

	public UISpriteData GetAtlasSprite()
	{
		return atlas != null ? atlas.GetSprite(spriteName) : null;
	}

	public override Vector4 border
	{
		get
		{
			UISpriteData sp = GetAtlasSprite();
			return sp == null ? Vector4.zero : new Vector4(sp.borderLeft, sp.borderBottom, sp.borderRight, sp.borderTop);
		}
	}

	public override int minWidth
	{
		// Border alone sets the minimum here, for any sprite type; NGUI also scales it by pixel
		// size and adds the sprite's padding.
		get { Vector4 b = border; return Mathf.Max(base.minWidth, Mathf.RoundToInt(b.x + b.z)); }
	}

	public override int minHeight
	{
		get { Vector4 b = border; return Mathf.Max(base.minHeight, Mathf.RoundToInt(b.y + b.w)); }
	}
}
