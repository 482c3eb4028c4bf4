/*
 * Keeps a serialized box in the object's local space, fills it from all child renderers when the
 * object is enabled, and converts it to world space on request. GetBounds moves the centre as a
 * point (w = 1) and the size as a direction (w = 0), so translation shifts the centre but not the
 * extents.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BoundsCalculator : MonoBehaviour
{
	[SerializeField] 
	private Bounds bounds;

	public Bounds GetBounds()
	{
		var c = transform.localToWorldMatrix * new Vector4(bounds.center.x, bounds.center.y, bounds.center.z, 1f);
		var s = transform.localToWorldMatrix * new Vector4(bounds.size.x, bounds.size.y, bounds.size.z, 0f);
		return new Bounds(new Vector3(c.x, c.y, c.z), new Vector3(s.x, s.y, s.z));
	}

	void OnEnable()
	{
		UpdateBounds();
	}

	void UpdateBounds()
	{
		// A box bigger than 0.01 in size, whether set in the inspector or filled earlier, is kept
		// as it is.
		if(bounds.size.magnitude > 0.01f)
			return;

		bounds = new Bounds(Vector3.zero, Vector3.zero);		// начальный bounds - точка в начале координат
																// если не сделать так, то добавчный Capsule как бы 
																// пришпандоривается навечно одной точкой к соседнями

		var renderers = new List<Renderer>(gameObject.GetComponentsInChildren<Renderer>(true));
		foreach(Renderer renderer in renderers)
		{
			var b = renderer.bounds;
			// The three bits of i choose min or max on each axis; i = 5 gives (max.x, min.y,
			// max.z). Each world corner is moved into local space so the box stays aligned to the
			// object's axes.
			for(int i = 0; i < 8; i++)
			{
				var corner = new Vector3(
					(i & 1) == 0 ? b.min.x : b.max.x,
					(i & 2) == 0 ? b.min.y : b.max.y,
					(i & 4) == 0 ? b.min.z : b.max.z);
				bounds.Encapsulate(transform.InverseTransformPoint(corner));
			}
		}
	}
}
