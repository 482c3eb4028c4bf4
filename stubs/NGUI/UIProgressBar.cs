// Stand-in for NGUI: UIProgressBar, UISlider and UIScrollBar — a 0..1 value with a foreground widget.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public UIWidget foregroundWidget;

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		// Unlike NGUI, fires no onChange.
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
}
