/*
 * Linearly blends two floats for the reflection-driven field animation; from 0 to 8 at factor 0.25
 * gives 2.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Custom Field (float)")]
	public class UIAnimationCustomFieldFloat : UIAnimationCustomField<float>
	{
		protected override float GetValue(float from, float to, float factor)
		{
			return from * (1 - factor) + to * factor;
		}
	}
}
