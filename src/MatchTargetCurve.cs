/*
 * Data asset with two animation curves plus timing and distance values; AnimatorCurveTarget loads
 * it by name.
 */
using UnityEngine;

public class MatchTargetCurve : ScriptableObject
{
	public AnimationCurve curveTransition;
	public AnimationCurve curveRotation;

	public float requiredRotationAngle;
	public float timeLength = 1;
	public float requiredDistanceToCover = 1;
}
