/*
 * Each frame, including in the editor, scales a unit-length ray mesh along local Z to the
 * inherited Length, and draws a matching gizmo ray.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshRayEffect : RayEffect 
{
	public Transform UnitRay;

	public override bool Visible 
	{
		get { return UnitRay.gameObject.activeSelf; }
		set { UnitRay.gameObject.SetActive(value); }
	}

	void Start() 
	{
	
	}

	void Update() 
	{
		if(UnitRay == null)
		{
			return;
		}

		UnitRay.localScale = new Vector3(1, 1, Length);
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawRay(transform.position, transform.forward * Length);
	}
}
