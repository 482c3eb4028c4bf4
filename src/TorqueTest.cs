/*
 * While the bound key is held, each physics step adds torque about world up to the rigidbody.
 */
using UnityEngine;


public class TorqueTest : MonoBehaviour
{
	public KeyCode boundKey;
	public float magnitude = 1.0f;
	private void Start()
	{
	
	}

	private void FixedUpdate()
	{
		if(Input.GetKey(boundKey))
			rigidbody.AddTorque(Vector3.up * magnitude);
	}
}
