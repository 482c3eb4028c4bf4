/*
 * Free-fly camera control: every frame, W/S/A/D move the object and the arrow keys turn it. All
 * motion is scaled by Time.deltaTime so speed does not depend on frame rate, and opposite keys
 * held together cancel out.
 */
using UnityEngine;

public class WASDCamera  : MonoBehaviour {
	/// <summary>
	/// World units per second along the object's own forward and right axes.
	/// </summary>
	public float LinearSpeed = 1f;
	/// <summary>
	/// Degrees per second added to the Euler angles: Up/Down change X and Left/Right change Y.
	/// </summary>
	public float AngularVelocity = 45f;
	
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKey(KeyCode.W))
			transform.position += transform.forward * LinearSpeed * Time.deltaTime;
		if (Input.GetKey(KeyCode.S))
			transform.position -= transform.forward * LinearSpeed * Time.deltaTime;
		if (Input.GetKey(KeyCode.D))
			transform.position += transform.right * LinearSpeed * Time.deltaTime;
		if (Input.GetKey(KeyCode.A))
			transform.position -= transform.right * LinearSpeed * Time.deltaTime;

		if (Input.GetKey(KeyCode.DownArrow))
			transform.eulerAngles += Vector3.right * AngularVelocity * Time.deltaTime;
		if (Input.GetKey(KeyCode.UpArrow))
			transform.eulerAngles -= Vector3.right * AngularVelocity * Time.deltaTime;
		if (Input.GetKey(KeyCode.RightArrow))
			transform.eulerAngles += Vector3.up * AngularVelocity * Time.deltaTime;
		if (Input.GetKey(KeyCode.LeftArrow))
			transform.eulerAngles -= Vector3.up * AngularVelocity * Time.deltaTime;
	}
}
