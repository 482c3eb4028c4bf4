/*
 * Each frame, including in the editor, moves the LineRenderer's second point along local forward
 * to the inherited Length.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LineRendererRayEffect : RayEffect 
{
	public LineRenderer LineRenderer;

	public override bool Visible 
	{
		get { return LineRenderer.enabled; }
		set { LineRenderer.enabled = value; }
	}

	void Start() 
	{
	
	}

	void Update() 
	{
		if(LineRenderer == null)
		{
			return;
		}

		LineRenderer.SetPosition(1, Vector3.forward * Length);
	}
}
