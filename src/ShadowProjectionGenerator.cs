/*
 * Component that holds the shadow camera passed to Init; UpdateCamera does nothing.
 */
using UnityEngine;

public class ShadowProjectionGenerator : MonoBehaviour
{
	public Camera ShadowCamera { get; private set; }

	public void Init(Camera shadowCamera)
	{
		ShadowCamera = shadowCamera;
	}

	public void UpdateCamera()
	{
	}
}
