/*
 * Blends two ints in float arithmetic and rounds to the nearest int; 0 to 10 at factor 0.33 gives
 * 3.3, written as 3.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Custom Field (int)")]
	public class UIAnimationCustomFieldInt : UIAnimationCustomField<int>
	{
		protected override int GetValue(int from, int to, float factor)
		{
			return Mathf.RoundToInt(from * (1f - factor) + to * factor);
		}
	}
}
