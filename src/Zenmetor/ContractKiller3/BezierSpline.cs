using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// This was implemented according to the page http://en.wikipedia.org/wiki/Bezier_curve.
	/// Also, the anchors - the tangents of the Bezier curve - should 
	/// be specified relative to its owner anchor (first its in the example page, second it's out). After that, I should remark that 
	/// anchor1.tangentOut is the Q1 and anchor2.tangentIn is the Q3 - and both should be rotated to 180 to match the Bezier spline
	/// example page - Q1 = inversed(anchor1.tangentOut). The reason for this inversion is that the result of the function is relative
	/// to its current position, so P3+Q3 gives you the actual position - so that is actually case where the code above does the work. 
	/// There are strange things here such as the fact that when I feed the algorithm point by point into the spline chart at w3schools, 
	/// the result differs as the value is the same when I add the Q1 and Q3 to P0 and P2 before feeding them.
	/// </summary>
	public static class BezierSpline
	{
		public static Vector3 GetValue(Vector3 startPosition, Vector3 startTangent, Vector3 endPosition, Vector3 endTangent, float t)
		{
			// Tangents are offsets from their own points, so they become absolute control points
			// here.
			startTangent = startTangent + startPosition;
			endTangent = endTangent + endPosition;
			float t2 = t * t;
			float _t = 1.0f - t;
			float _t2 = _t * _t;
			// This is the cubic Bernstein form. At t=0.5 the weights are 0.125, 0.375, 0.375,
			// 0.125. t=0 gives the start point and t=1 gives the end point.
			var result = startPosition * (_t2 * _t) + startTangent * (3.0f * _t2 * t) + endTangent * (3.0f * _t * t2) + endPosition * (t2 * t);    
			return result;
		}
	}
}
