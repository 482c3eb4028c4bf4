/*
 * Tweens a UILabel's outline distance from `from` to `to`, forcing Outline style with effectColor
 * and, if set, labelColor while it runs. Init saves the label's style and colour before overriding
 * them. The finishing OnUpdate restores them and clears _init, so the next run saves them again.
 */
using UnityEngine;

/// <summary>
/// Tween the label's outline.
/// </summary>

[AddComponentMenu("NGUI/Tween/LabelOutline")]
public class TweenLabelOutline : UITweener
{
    public Vector3 from = Vector2.zero;
    public Vector3 to = Vector2.one;

    public Color effectColor;
    public Color? labelColor;

    UILabel _label;
    UILabel.Effect _prevEffect;
    Color _prevColor;
	bool _init;

    protected override void OnUpdate(float factor, bool isFinished)
    {
	    if (!_init)
	    {
		    Init();
	    }

        if (_label != null)
        {
            // from and to are Vector3, but Vector2.Lerp uses only their x and y.
            _label.effectDistance = Vector2.Lerp(from, to, factor);
            if (isFinished)
            {
				_label.effectStyle = _prevEffect;
				if (labelColor != null) _label.color = _prevColor;
				_init = false;
            }
        }
    }

    private void Init()
    {
	    _init = true;
	    _label = GetComponent<UILabel>();
	    if (_label != null)
	    {
		    _label.effectColor = effectColor;
		    _prevEffect = _label.effectStyle;
		    _prevColor = _label.color;
		    _label.effectStyle = UILabel.Effect.Outline;
		    if (labelColor != null) _label.color = labelColor.Value;
        }
    }

    static public TweenLabelOutline Begin(GameObject go, float duration, Vector2 to, Color effectColor, Color? labelColor = null)
    {
	    TweenLabelOutline comp = UITweener.Begin<TweenLabelOutline>(go, duration);
	    comp.to = to;
	    comp.effectColor = effectColor;
	    comp.labelColor = labelColor;
		// Clearing _init before Init forces a fresh capture even if an earlier run never reached
		// its finishing sample.
		comp._init = false;
	    comp.Init();
        // With a zero or negative duration, sampling at 1 with isFinished applies the end distance
        // and restores the saved style at once.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

	static public bool IsRunning(GameObject go)
	{
		var comp = go.GetComponent<TweenLabelOutline>();
		return comp && comp.enabled;
	}
}
