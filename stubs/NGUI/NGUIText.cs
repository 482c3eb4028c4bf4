// Stand-in for NGUI: NGUIText — hex colour parsing/encoding and the shared dynamic font.
using UnityEngine;

/// <summary>
/// Converts between six-digit hex text and opaque colours, and holds a shared font.
/// </summary>
public static class NGUIText
{
	public static Font dynamicFont = new Font();

	public static int HexToDecimal(char ch)
	{
		if (ch >= '0' && ch <= '9') return ch - '0';
		if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
		if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
		return 0xF;
	}

	public static Color ParseColor(string text, int offset = 0)
	{
		if (text == null || text.Length < offset + 6) return Color.white;
		var c = new float[3];
		for (int i = 0; i < 3; ++i)
			c[i] = ((HexToDecimal(text[offset + i * 2]) << 4) | HexToDecimal(text[offset + i * 2 + 1])) / 255f;
		return new Color(c[0], c[1], c[2], 1f);
	}

	public static string EncodeColor(Color c)
	{
		Color32 c32 = c;
		return ((c32.r << 16) | (c32.g << 8) | c32.b).ToString("X6");
	}
}
