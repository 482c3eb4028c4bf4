// Stand-in for NGUI: UILabel, a text widget that keeps its text, font size and effect settings.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Outline,
	}

	public string text = "";
	public int fontSize = 16;
	public FontStyle fontStyle = FontStyle.Normal;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public bool applyGradient;
}
