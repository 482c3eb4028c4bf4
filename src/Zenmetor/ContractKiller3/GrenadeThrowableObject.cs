/*
 * A grenade that is thrown as a physics body with a single impulse, then ends shortly after its
 * first collision.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GrenadeThrowableObject : ThrowableObject
    {
        private const float LIFETIME_AFTER_COLLISION = 0.2f;

        #region MonoBehaviour
        /// <summary>
        /// The empty override keeps the base Start body from running.
        /// </summary>
        protected override void Start()
        {
        }
        #endregion

        #region ThrowableObject

        public override void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float throwStrength, float lifeTime)
        {
            base.Throw(direction, target, throwStrength, lifeTime);

            // The body must be non-kinematic for the impulse to move it; the impulse equals
            // throwStrength times direction.
            this.rigidbody.isKinematic = false;
            this.rigidbody.AddForce(throwStrength * direction, ForceMode.Impulse);
        }

        protected override void OnCollisionEnter(Collision col)
        {
            // Any contact starts a 0.2 s countdown rather than ending the grenade immediately.
            StartTimer(LIFETIME_AFTER_COLLISION);
        }

        #endregion
    }
}
