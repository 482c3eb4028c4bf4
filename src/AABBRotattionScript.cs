/*
 * Keeps three marker objects parented under this object: a centre and two opposite corners. It
 * builds an axis-aligned box in this object's local space from the two corners and writes the
 * box's min and max into each listed material. Every frame it also passes the world-to-local
 * matrix and the main camera's local-space position, so shaders can work in the box's rotated
 * frame. It also runs in edit mode.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AABBRotattionScript : MonoBehaviour {
	public List<Material> materials;

	Bounds bounds;
	
	public GameObject Center;
	public GameObject LeftBot;
	public GameObject TopRight;

	void OnEnable()
	{
		bool updateBounds = false;

		if (Center == null)
		{
			Center = new GameObject("CenterOfAABB");
			Center.transform.parent = gameObject.transform;
			updateBounds = true;
		}

		if (LeftBot == null)
		{
			LeftBot = new GameObject("LeftBotOfAABB");
			LeftBot.transform.parent = gameObject.transform;
			updateBounds = true;
		}

		if (TopRight == null)
		{
			TopRight = new GameObject("TopRightOfAABB");
			TopRight.transform.parent = gameObject.transform;
			updateBounds = true;
		}

		// Bounds are recomputed only when at least one marker had to be created, so moving
		// existing markers does not update the materials here.
		if (updateBounds)
			UpdateBounds();
	}

	void UpdateBounds()
	{
		// Starting from a zero-size box and encapsulating both corners makes the result
		// independent of which corner is lower; for example, corners (1,0,2) and (0,3,1) give min
		// (0,0,1) and max (1,3,2).
		bounds = new Bounds(LeftBot.transform.localPosition, Vector3.zero);

		bounds.Encapsulate(LeftBot.transform.localPosition);
		bounds.Encapsulate(TopRight.transform.localPosition);

		foreach (var material in materials)
		{
			material.SetVector("_AABBLeftBot", bounds.min);
			material.SetVector("_AABBRightTop", bounds.max);
		}

		Center.transform.localPosition = bounds.center;
		Center.transform.localRotation = Quaternion.identity;
	}

	void Update () {
		if (Camera.main == null)
			return;

		foreach (var material in materials)
		{
			material.SetMatrix("AABBMatrix", transform.worldToLocalMatrix);
			Vector3 localSpaceCamera = transform.worldToLocalMatrix.MultiplyPoint(Camera.main.transform.position);
			
			material.SetVector("AABBSpaceCameraPos", localSpaceCamera);
		}
	}
} 
