using System;
using UnityEngine;


using Zenmetor.UIAnimation;
using Object = UnityEngine.Object;

/// <summary>
/// A UISlider that has a lagging bar below it.
/// </summary>
[RequireComponent(typeof(UISlider))]
public class UILaggingSlider : MonoBehaviour
{
	public UIWidget laggingBar;
    public Transform barGlow;
	public float lagSpeed = 0.8f;
	public float lagDelayTime = 0.35f;
    public UIAnimationAutoPlay barGlowAnimation;

    public UISlider slider { get; private set; }
    public float value
    {
		get
		{
			return slider.value;
		}
        set {
	
			// lag the bar when setting a new value
			_lagDelayTime = lagDelayTime;	

            float oldValue = slider.value;
            slider.value = value;
            // if value was changed move glow to new position and play animation
            if (barGlow != null && oldValue != slider.value)
            {
                // NOTE: value pixel position shoulb be calculated by using _only_ foregroundWidget values
                float pixelX = slider.foregroundWidget.cachedTransform.localPosition.x
                    + slider.foregroundWidget.width * value
                    + slider.foregroundWidget.border.x * 2 * (1 - value);

                barGlow.SetLocalX(pixelX);

                if (barGlowAnimation != null)
                {
                    barGlowAnimation.Play();
                }
            }

            // force lagging bar if necessary (needs to be called at _the same_ frame for lagging bar to make it in time)
			if(laggingBar != null)
			{
				// Update turns this component off when the lag is finished. If it was off, one
				// Update runs now so drawRegion is set in this same frame.
				var reset = !enabled;
				enabled = true;
				laggingBar.enabled = true;
				if(reset)
					Update();
			}
        }
    }
	/// <summary>
	/// Sets amount of laggingBar to zero. Intended to be called after resolution change.
	/// </summary>
	public void Reset()
	{
		// Matching the slider makes the gap zero, so the Update below hides the bar and turns the
		// component off.
		_laggingValue = slider.value;
		
		_lagDelayTime = 0;
		Update();
	}
 
	void Awake()
	{
		slider = GetComponent<UISlider>();
	}

    private void Update()
	{
		if(laggingBar == null)
		{
			enabled = false; // we'll turn the script back on if need be
			return;
		}
		var value = slider.value;
		if( _lagDelayTime > 0 )
		{
			_lagDelayTime -= Time.deltaTime;
		}
		else
		{
			// Once the delay is over, the lagging value moves at lagSpeed per second. At 0.8, a
			// gap of 0.4 closes in half a second.
			_laggingValue = Mathf.MoveTowards(_laggingValue, value, Time.deltaTime * lagSpeed );
			// restrict between min and max values
			_laggingValue = Mathf.Clamp(_laggingValue, 0.0f, 1.0f);
		}

		// make sure to stop updating when it's done
		if (Math.Abs(_laggingValue - value) < 0.001)
		{
			laggingBar.enabled = false;
			enabled = false;
		}
		else
		{
			// Only the span between the slider value and the lagging value is drawn.
			laggingBar.drawRegion = new Vector4(value, 0, _laggingValue, 1 );
		}
	}
	
	float _lagDelayTime;
	/// <summary>
	/// Starts below the range. The clamp in Update raises it to 0, so the first lag runs from the
	/// empty end.
	/// </summary>
	float _laggingValue = -1.0f;
}
