/*
 * Abstract base for components that have a ray length and a visibility switch, and that also run
 * in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public abstract class RayEffect : MonoBehaviour
{
	public float Length;
	public abstract bool Visible {get; set;}
}
