/*
 * A knife that flies at a constant speed and re-aims at its target's aim point on every physics
 * step.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class KnifeThrowableObject : HomingThrowableObject
    {
        protected override void OnTargetCollision(Collision col)
        {
            FlyComplete();
        }

        protected override void Fly()
        {
            // Used in FixedUpdate, Time.deltaTime gives the fixed step, so frameMove is the
            // distance covered in one step.
            float frameMove = ConstantVelocity * Time.deltaTime;

            if(_target != null)
            {
                var distance = _target.aimPoint - transform.position;
                _direction = distance.normalized;
                // Squared lengths are compared to avoid a square root; if the target is within one
                // step, the flight completes.
                if (distance.sqrMagnitude <= frameMove * frameMove)
                {
                    OnTargetCollision(null);
                }
            }

            transform.position += _direction * frameMove;
            transform.LookAt(transform.position + _direction);
        }
    }
}
