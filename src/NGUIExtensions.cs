/*
 * Extension helpers for NGUI: size a sprite to its atlas entry, optionally scaled, and switch a
 * button's enabled state.
 */
using UnityEngine;

public static class NGUIExtensions
{
	public static void ResizeToSpriteSize(this UISprite s)
	{
		ResizeToSpriteSize(s, 1.0f);
	}
	
	public static void ResizeToSpriteSize(this UISprite s, float scale)
	{
		UISpriteData atlasSprite = s.GetAtlasSprite();
		// With no atlas entry for the current sprite name, the size stays as it was.
		if (atlasSprite != null)
		{
			// The cast truncates toward zero: a 37-pixel sprite at scale 0.5 becomes 18 wide.
			s.width = (int) (atlasSprite.width * scale);
			s.height = (int) (atlasSprite.height * scale);
		}
	}
	
	public static void SetSpriteAndResize(this UISprite s, string spriteName)
	{
		SetSpriteAndResize(s, spriteName, 1.0f);
	}
	
	public static void SetSpriteAndResize(this UISprite s, string spriteName, float scale)
	{
		s.spriteName = spriteName;
		// The name must be set first so the size lookup finds the new sprite.
		s.ResizeToSpriteSize(scale);
	}
	
	public static void SetEnabled(this UIButton b, bool enabled)
	{
		b.isEnabled = enabled;
		
		//for some reason we have to "disable" and then "enable" the object for this to have effact
		if (b.gameObject.activeSelf)
		{
			b.gameObject.SetActive(false);
			b.gameObject.SetActive(true);
		}
	}
}
