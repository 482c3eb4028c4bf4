/*
 * Turns a polyline into a cubic Bezier control-point array, putting two handles per segment on the
 * straight line between that segment's endpoints.
 */
using UnityEngine;

public class CurveUtil
{
    public static Vector3[] SimpleTripleCurve(Vector3[] points)
    {
        return OffsetTripleCurve(points, float.MaxValue);
    }

    //基本的な3次ベジェ生成
    public static Vector3[] OffsetTripleCurve(Vector3[] points, float maxOfset)
    {
        // A zero limit returns the input array itself, with n entries instead of 2n.
        if (Mathf.Approximately(maxOfset, 0))
        {
            return points;
        }

        var i = 0;
        // Needs at least one point. The layout is the first point, then two handles per segment,
        // then the last point, giving 2n entries; inner points are left out. For example,
        // (0,0,0),(3,0,0) gives (0,0,0),(1,0,0),(2,0,0),(3,0,0).
        var tripleCurve = new Vector3[points.Length * 2];
        tripleCurve[i++] = points[0];
        for (int n = 0; n < (points.Length - 1); n++)
        {
            var lhs = points[n];
            var rhs = points[n + 1];
            var d = (rhs - lhs).normalized;
            // Each handle sits a third of the segment length from its endpoint, capped at
            // maxOfset; SimpleTripleCurve passes float.MaxValue, so it is never capped.
            var off = Mathf.Clamp((rhs - lhs).magnitude / 3.0f, 0, maxOfset);
            tripleCurve[i++] = lhs + d * off;
            tripleCurve[i++] = rhs - d * off;
        }
        tripleCurve[i++] = points[points.Length - 1];
        return tripleCurve;
    }
}
