/*
 * Passes the serialized matrix to the decal material's _ProjectionMatrix once, at start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProjectiveDecal : MonoBehaviour {

	public Camera DecalCamera;
	public Material DecalMaterial;

	[SerializeField]
	private Matrix4x4 _cameraMatrix;

	public void Start()
	{
		DecalMaterial.SetMatrix("_ProjectionMatrix", _cameraMatrix);
	}
}
