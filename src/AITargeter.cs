/*
 * Produces a wandering aim point for an AI shooter. Update stores the aimed position and adds a
 * sideways offset, taken along the horizontal perpendicular to the aim, and a vertical offset.
 * Both offsets grow with horizontal distance and follow sine and cosine of time plus a random
 * per-instance phase. targeterFunc always reads the latest result.
 */
using UnityEngine;

public class AITargeter
{
    private Vector3 _target;
    private float _seed;

    public AITargeter()
    {
        _seed = Random.Range(0.0f, 100.0f);
    }

    public System.Func<Vector3> targeterFunc
    {
        get { return () => _target; }
    }

    public void Update(Vector3 aimingPosition, Vector3 aiPosition)
    {
        _target = aimingPosition;
        Vector3 aimingVector = aimingPosition - aiPosition;

        Vector3 aimingNormalVector = Vector3.Cross(Vector3.up, aimingVector).normalized;

        aimingVector.y = 0.0f;
        float distance = aimingVector.magnitude;

        // clamp distance into bounds
        float xOffsetCoef = Mathf.Lerp(0.25f, 1.5f, (distance - 3.0f) / 12.0f);
        float yOffsetCoef = Mathf.Lerp(0.0f, 3.0f, (distance - 5.0f) / 5.0f);

        float phase = Time.time + _seed;
        float xOffset = xOffsetCoef * Mathf.Abs(Mathf.Sin(phase * 0.5f)) * Mathf.Cos(phase);
        float yOffset = yOffsetCoef * 0.2f - 0.8f * yOffsetCoef * Mathf.Abs(Mathf.Cos(phase * 0.5f)) * Mathf.Abs(Mathf.Sin(phase * 1.2f));

        _target += aimingNormalVector * xOffset;
        _target += Vector3.up * yOffset;
    }
}
