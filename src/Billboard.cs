/*
 * Keeps a transform spun about its local Z axis relative to the main camera, in edit mode as well
 * as in play. The angle is measured in the frame of ReferenceTransform, or of Transform itself
 * when no reference is set. OnDrawGizmos draws the same vectors as debug rays.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour 
{
	public Transform ReferenceTransform;
	public Transform Transform;
	
	void Start () 
	{}
	
	// Called each frame
	void Update () 
	{
		// With no target transform or no main camera there is nothing to rotate, so the frame is
		// skipped.
		if ( Transform == null )
		{
			return;
		}
			
		if ( Camera.main == null )
		{
			return;
		}
		
		Transform rotateRelativeTo = ReferenceTransform ?? Transform;
		
		var cameraToReference = Camera.main.transform.position - rotateRelativeTo.position; 

		// This vector is perpendicular to both the camera direction and the reference's forward,
		// so it lies in the reference's local XY plane. It is normalized so the two dot products
		// below act as a cosine and a sine.
		var cross = Vector3.Cross(cameraToReference, rotateRelativeTo.forward).normalized;
		var x     = Vector3.Dot(rotateRelativeTo.right, cross);

		var y     = Vector3.Dot( Vector3.Cross(rotateRelativeTo.right, cross), rotateRelativeTo.forward);

		// This is the signed angle from the reference's right axis to cross, about forward. When
		// cross equals right, x=1 and y=0, giving 0°. When cross equals up, right×up is forward,
		// so x=0 and y=1, giving 90°.
		var dif   = Mathf.Rad2Deg * Mathf.Atan2(y, x);

		// Only the local Z rotation is written, replacing any earlier local rotation.
		Transform.localRotation = Quaternion.AngleAxis(dif, Vector3.forward);
	}
	void OnDrawGizmos() 
	{
		if ( Camera.main == null )
		{
			return;
		}
		
		Transform rotateRelativeTo = ReferenceTransform ?? Transform;
		var cameraToReference = Camera.main.transform.position - rotateRelativeTo.position; 
		var cross = Vector3.Cross(cameraToReference, rotateRelativeTo.forward);
		
		Debug.DrawRay( ReferenceTransform.position, rotateRelativeTo.forward, Color.blue );
		Debug.DrawRay( ReferenceTransform.position, cameraToReference.normalized, Color.green );
		Debug.DrawRay( ReferenceTransform.position, cross.normalized, Color.red );
		
		var q = Quaternion.FromToRotation( rotateRelativeTo.right, cross );
		Gizmos.DrawRay( ReferenceTransform.position, new Vector3( q.x, q.y, q.z ) );
	}
}
