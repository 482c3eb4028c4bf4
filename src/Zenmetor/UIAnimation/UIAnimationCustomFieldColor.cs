/*
 * Blends two colours channel by channel, alpha included, for the reflection-driven field
 * animation.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Custom Field (Color)")]
	public class UIAnimationCustomFieldColor : UIAnimationCustomField<Color>
	{
		protected override Color GetValue(Color from, Color to, float factor)
		{
			return from * (1 - factor) + to * factor;
		}
	}
}
