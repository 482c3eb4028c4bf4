/*
 * Blends two Vector3 values component by component for the reflection-driven field animation;
 * factor 0 yields from and 1 yields to.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	[AddComponentMenu("NGUI/Animation/Custom Field (Vector3)")]
	public class UIAnimationCustomFieldVector3 : UIAnimationCustomField<Vector3>
	{
		protected override Vector3 GetValue(Vector3 from, Vector3 to, float factor)
		{
			return from * (1 - factor) + to * factor;
		}
	}
}
