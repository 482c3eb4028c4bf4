/*
 * Draws a two-part fill bar from two 0–1 values. Setting either value marks the bar dirty only
 * when it changes, and the next Update recomputes both sprite widths and the cap's visibility
 * once. The basic part stretches across the thumb (or the background when no thumb is set), and
 * the extra part stretches across what is left after both minimum widths and its anchor offset.
 */
using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

/// <summary>
/// Experience plate at the main menu
/// </summary>
[ExecuteInEditMode]
public class UIExperienceBar : MonoBehaviour {	
	public UIWidget Background;
	public UIWidget Thumb;
	
	public UISprite BasicPartSprite;
    public UISprite ExtraPartSprite;
    public UIWidget ExtraCap;
	
	private float _basicValue;
	private float _extraValue;
	
	/// <summary>
	/// Starts dirty so the first Update lays out the bar even when neither value is ever assigned.
	/// </summary>
	private bool _isDirty = true;
	
	public float BasicValue
	{
		get { return _basicValue; }
		set
		{
			if(value == _basicValue)
				return;
			
			_basicValue = value;
			_isDirty = true;
		}
	}
	public float ExtraValue
	{
		get { return _extraValue; }
		set
		{
			if(value == _extraValue)
				return;
			
			_extraValue = value;
			_isDirty = true;
		}
	}
	
	private void Update()
	{
		if (_isDirty)
		{
			UpdateBasicPart();
			UpdateExtraPart();
			UpdateExtraCap();
			_isDirty = false;
		}
	}
	
	private void UpdateExtraCap()
	{
	    if (ExtraCap)
	    {
            ExtraCap.gameObject.SetActive(ExtraValue > 0);
	    }
	}
	
	private UIWidget ThumbInternal
	{
		get { return Thumb ?? Background; }
	}
	
	private void UpdateBasicPart()
	{
		if(ThumbInternal)
		{
			// The width grows from minWidth, so a value of 0 still shows the minimum; e.g. thumb
			// 400, minWidth 20, value 0.5 gives 20 + floor(0.5 × 380) = 210.
			var width = ThumbInternal.width - BasicPartSprite.minWidth;
			BasicPartSprite.width = BasicPartSprite.minWidth + Mathf.FloorToInt(BasicValue * width);
		}
	}
	
	private void UpdateExtraPart()
	{
		if(ThumbInternal)
		{			
		    // Requires a UIAnchor on ExtraPartSprite; its rounded x offset is added back to the
		    // usable span.
		    var width = ThumbInternal.width - (BasicPartSprite.minWidth + 
		         ExtraPartSprite.minWidth - 
		            Mathf.RoundToInt(ExtraPartSprite.GetComponent<UIAnchor>().pixelOffset.x));
			ExtraPartSprite.width = ExtraPartSprite.minWidth + Mathf.FloorToInt(ExtraValue * width);
		}
	}
}
