/*
 * Static helpers for a UI whose virtual height is fixed at 1280 units, with the width following
 * the screen's aspect ratio. They convert viewport and pixel values into these units, turn colors
 * into NGUI markup and back, map item and weapon types to icon sprite names, and format ranks and
 * durations.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public static class UIUtil
    {
        const float UIRootConstantHeight = 1280;
        public static float ScreenAspect()
        {
            // Multiplying by 1.0f first makes the division floating point.
            return 1.0f * Screen.width / Screen.height;
        }

        public static float ScreenHeight()
        {
            return UIRootConstantHeight;
        }

        public static float ScreenWidth()
        {
            // E.g. a 1920×1080 screen gives 1280 × 1.777… ≈ 2275.6 units.
            return ScreenHeight() * ScreenAspect();
        }

		/// <summary>
		/// Converts screen point (NGUI coordinate system) from relative frame, where 0.5, 0.5 is center of the screen.
		/// </summary>
		/// <param name="viewPos"></param>
		/// <returns></returns>
        public static Vector2 ViewportPointToScreenPoint (Vector2 viewPos)
        {
			// The centre (0.5, 0.5) maps to (0, 0); (1, 1) on 1920×1080 maps to about (1137.8,
			// 640).
			return new Vector2(ScreenWidth() * (viewPos.x - 0.5f), ScreenHeight() * (viewPos.y - 0.5f));
        }
		
		public static float PixelsToLocal()
		{
			// E.g. 1280 / 1080 ≈ 1.185 units per pixel; LocalToPixels is its inverse.
			return ScreenHeight () / Screen.height;
		}

		public static float LocalToPixels()
		{
			return Screen.height / ScreenHeight();
		}
        
        public static string ToNGUIString(this Color c)
        {
            return "[" + NGUIText.EncodeColor(c) + "]";
        }

        public static bool IsColorString(string color)
        {
            // Checks only for six characters, not whether they are hex digits.
            return string.IsNullOrEmpty(color) == false && color.Length == 6;
        }

        public static Color ToNGUIColor(this string s)
        {
            return NGUIText.ParseColor(s, 0);
        }
        
        public static string FormatRankString(int rank)
        {
            // Prefixes "#" and groups digits with the current culture's separator, e.g. 1234567
            // gives "#1,234,567" and 0 gives "#0".
            return string.Format("#{0:#,###,###0}", rank);
        }
        public static Color ColorRGBA255(int r, int g, int b, int a)
        {
	        return new Color(r/255f, g/255f, b/255f, a/255f);
        }
	
		
		public static string GetIconSpriteName(this CountableItem.Type type)
		{
			switch(type)
			{
			case CountableItem.Type.hc:
				return "HCIcon";
			case CountableItem.Type.sc:
				return "SCIcon";
			}
			// Every type other than hc and sc gets this icon.
			return "3rdCIcon";
		}
		
		public static string GetIconSpriteName(this WeaponType type)
		{
			switch(type)
			{
			case WeaponType.Assault:
				return "IconCategoryAssault";
			case WeaponType.Sniper:
				return "IconCategorySniper";
			case WeaponType.Energy:
				return "IconCategoryTesla";
			case WeaponType.Heavy:
				return "IconCategoryHeavy";
			}
			// Weapon types without a case get an empty name.
			return string.Empty;
		}

        //with "#:##:##"
        public static string ToStringStyle1(this System.TimeSpan date)
        {
            // Hours are total hours rather than hours of the day, e.g. 26 h 5 min 3 s gives
            // "26:05:03"; zero or negative spans give "00:00:00".
            return date.Ticks > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}", (int)Mathf.Floor(((float)date.TotalHours)), date.Minutes, date.Seconds) : "00:00:00";
        }
    }
}
