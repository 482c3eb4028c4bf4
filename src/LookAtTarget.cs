/*
 * Turns this object to face Target every frame, in edit mode as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtTarget : MonoBehaviour
{
	public Transform Target;

	void Start()
	{
	}
	
	void Update()
	{
		transform.LookAt(Target);
	}
}
