/*
 * Builds a world-space polyline through the given corner points and passes it to
 * CurveUtil.OffsetTripleCurve, optionally routing each leg over the Unity navigation mesh first.
 * Two delegates given to the constructor convert between world and nav-mesh space. Every nav-mesh
 * query is made in nav space, and each result is converted back before it is stored.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Zenmetor.Actor
{
  public class Navigation : INavigation
  {
    private const float MAX_DISTANCE_TO_NAVMESH = 2.0f;
    /// <summary>
    /// All bits set, so every nav-mesh area counts as passable.
    /// </summary>
    private const int PASSABLE_LAYER_MASK = -1;
    private const float MAX_POINT_OFFSET = 0.5f;
    /// <summary>
    /// Minimum spacing between kept points, compared squared. A point 0.05 from the last one gives
    /// 0.0025, which is not above 0.01, so it is dropped.
    /// </summary>
    private const float SEGMENT_LENGTH_MIN = 0.1f;

    private System.Func<Vector3, Vector3> _worldToNav;
    private System.Func<Vector3, Vector3> _navToWorld;

    public Navigation(System.Func<Vector3, Vector3> worldToNav, System.Func<Vector3, Vector3> navToWorld)
    {
      _worldToNav = worldToNav;
      _navToWorld = navToWorld;
    }

    public Vector3[] CalculatePath(Vector3[] cornerPoints, bool useNavMesh)
    {
      return CalculatePath(cornerPoints, useNavMesh, MAX_POINT_OFFSET);
    }

    public Vector3[] CalculatePath(Vector3[] cornerPoints, bool useNavMesh, float maxPointOffset)
    {
      if (useNavMesh)
      {
        return CurveUtil.OffsetTripleCurve(CalculateNavMeshPath(cornerPoints), maxPointOffset);
      }
      else
      {
        return CurveUtil.OffsetTripleCurve(cornerPoints, maxPointOffset);
      }
    }

    /// <summary>
    /// Needs at least one corner, because the first and last are read unconditionally. The start
    /// point keeps its own x and z and takes only the height of the nearest mesh point.
    /// </summary>
    private Vector3[] CalculateNavMeshPath(Vector3[] corners)
    {
      var startPoint = corners[0];
      var path = new NavMeshPath();

      var snappedStartPoint = startPoint;
      var k = corners[corners.Length - 1];
      NavMeshHit hit;

      if (NavMesh.SamplePosition(_worldToNav.Invoke(startPoint), out hit, MAX_DISTANCE_TO_NAVMESH, PASSABLE_LAYER_MASK))
      {
        startPoint = _navToWorld.Invoke(hit.position);
        snappedStartPoint.y = startPoint.y;
      }

      var result = new List<Vector3>();

      TryAddPointToList(snappedStartPoint, ref result);

      // Each leg from corner i-1 to corner i is snapped to the mesh at both ends and solved. Its
      // path corners are appended, so a point shared by two legs collapses through the spacing
      // check.
      for (var i = 1; i < corners.Length; ++i)
      {
        var beginPoint = _worldToNav.Invoke((i == 0) ? startPoint : corners[i - 1]);
        var endPoint = _worldToNav.Invoke(corners[i]);

        if (NavMesh.SamplePosition(beginPoint, out hit, MAX_DISTANCE_TO_NAVMESH, PASSABLE_LAYER_MASK))
        {
          beginPoint = hit.position;
        }
        if (NavMesh.SamplePosition(endPoint, out hit, MAX_DISTANCE_TO_NAVMESH, PASSABLE_LAYER_MASK))
        {
          endPoint = hit.position;
        }

        if (!NavMesh.CalculatePath(beginPoint, endPoint, PASSABLE_LAYER_MASK, path))
        {
          AppLogger.Error("Failed to calculate nav mesh path");
        }
        for (var j = 0; j < path.corners.Length; ++j)
        {
          TryAddPointToList(_navToWorld.Invoke(path.corners[j]), ref result);
        }
      }

      // The final corner takes the height of the last point added and is appended unless it lies
      // within 0.1 of that point.
      k.y = result[result.Count - 1].y;
      TryAddPointToList(k, ref result);

      return result.ToArray();
    }

    private void TryAddPointToList(Vector3 point, ref List<Vector3> list)
    {
      if (list.Count == 0 || (list[list.Count - 1] - point).sqrMagnitude > SEGMENT_LENGTH_MIN*SEGMENT_LENGTH_MIN)
      {
        list.Add(point);
      }
    }
  }
}
