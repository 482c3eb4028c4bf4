/*
 * A throwable that flies toward a target under its own motion. Each physics step it either holds
 * its place under a parent or calls Fly, which subclasses override. Physics collisions are
 * ignored, so the flight ends only when a subclass calls OnTargetCollision or FlyComplete.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class HomingThrowableObject : ThrowableObject
    {
        protected DestructibleActor _target;
        protected Vector3 _direction;

        #region API

        public DestructibleActor Target { get { return _target; } set { _target = value; } }

        #endregion

        #region MonoBehaviour

        protected override void FixedUpdate()
        {
            OnFixedUpdate();

            base.FixedUpdate();
        }

        protected override void OnDestroy()
        {
            _target = null;

            base.OnDestroy();
        }

        #endregion

        #region ThrowableObject

        /// <summary>
        /// Stores the target and the starting direction after the base setup; Fly reads both on
        /// later steps.
        /// </summary>
        public override void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float throwStrength, float lifeTime)
        {
            base.Throw(direction, target, throwStrength, lifeTime);

            _target = target;
            _direction = direction;
        }

        protected virtual void Fly()
        {
        }

        /// <summary>
        /// Empty on purpose, so ordinary physics contacts do not end the flight.
        /// </summary>
        protected override void OnCollisionEnter(Collision col)
        {
        }

        protected virtual void OnTargetCollision(Collision col)
        {
            FlyComplete();
        }

        #endregion

        #region interface

        /// <summary>
        /// While parented, the object is pinned to the parent's origin and orientation, and Fly is
        /// skipped.
        /// </summary>
        protected virtual void OnFixedUpdate()
        {
            if (transform.parent != null)
            {
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
            }
            else
            {
                 Fly();
            }

        }

        #endregion
    }
}
