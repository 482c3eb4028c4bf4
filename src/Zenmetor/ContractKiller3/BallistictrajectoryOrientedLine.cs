/*
 * Draws the trajectory through a LineRenderer: Init fetches the renderer and sets one vertex per
 * sampled point, and SetPosition writes each point straight into it, so PostUpdate has nothing
 * left to do.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(LineRenderer))]
    public class BallisticTrajectoryOrientedLine : BallisticTrajectory
    {
        LineRenderer _lineRenderer;

        #region Overrides

        protected override void Init(int stepsCount)
        {
            _lineRenderer = GetComponent<LineRenderer>();
            _lineRenderer.SetVertexCount(stepsCount);
        }

        protected override void PostUpdate()
        {
        }

        protected override void SetPosition(int id, Vector3 pos)
        {
            _lineRenderer.SetPosition(id, pos);
        }

        #endregion
    }
}
