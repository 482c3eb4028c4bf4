/*
 * A rocket launched as a physics body. It flies straight without gravity while spinning about its
 * forward axis. At launch a raycast looks ahead for a fixed end point. Update completes the flight
 * once the rocket passes that point, and any earlier collision completes it at the contact point.
 * The collider stays off until the rocket is clear of its launch point.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(Rigidbody))]
    public class LawRocketObject : ThrowableObject
    {
        /// <summary>
        /// Distance from the launch point before the collider turns on; raycast hits nearer than
        /// this are also ignored.
        /// </summary>
        public float distanceForStartCollisions = 2.0f;

        public float rotationSpeed;

        private Vector3 _direction;
        private Vector3 _startPosition;
        /// <summary>
        /// Where the rocket should end, from the launch raycast; null when no qualifying hit was
        /// found or after a collision.
        /// </summary>
        private Vector3? _staticDestination = null;
        private bool _flyCompleted;

        #region MonoBehaviour
        protected override void Start()
        {
        }

        private void Update()
        {
            if (!collider.enabled)
            {
                // Once the rocket is further than distanceForStartCollisions from its start,
                // collisions are enabled.
                if ((transform.position - _startPosition).magnitude > distanceForStartCollisions)
                {
                    collider.enabled = true;
                }
            }

            if (_staticDestination.HasValue)
            {
                Vector3 vectorToDestination = _staticDestination.Value - transform.position;
                // A dot product of zero or less means the destination is now level with or behind
                // the rocket along its path.
                if (Vector3.Dot(vectorToDestination, _direction) <= 0) 
                {
                    _flyCompleted = true;
                    FlyComplete();
                }
            }
        }
        #endregion

        #region ThrowableObject

        public override void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float throwStrength, float lifeTime)
        {
            base.Throw(direction, target, throwStrength, lifeTime);

            _direction = direction;
            transform.rotation = Quaternion.LookRotation(_direction);
            rigidbody.useGravity = false;
            rigidbody.isKinematic = false;
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.velocity = Vector3.zero;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            // rotationSpeed is converted from degrees to radians and applied as an angular
            // velocity about the local forward axis.
            rigidbody.AddRelativeTorque(Vector3.forward * (Mathf.PI / 180.0f * rotationSpeed), ForceMode.VelocityChange);
            // VelocityChange ignores mass, so the forward speed equals throwStrength.
            rigidbody.AddRelativeForce(Vector3.forward * throwStrength, ForceMode.VelocityChange);
            collider.enabled = false;

            _startPosition = transform.position;
            _flyCompleted = false;
            _staticDestination = null;
            // Looks 50 units ahead and takes the first hit, in array order, that is beyond the
            // start distance and is not an AI unit.
            RaycastHit[] raycastHits = Physics.RaycastAll(_startPosition, _direction, 50.0f);
            for (int i = 0; i < raycastHits.Length; i++)
            { 
                if ((_startPosition - raycastHits[i].point).magnitude > distanceForStartCollisions &&
                    raycastHits[i].transform.GetComponent<Zenmetor.ContractKiller3.BaseAIUnit>() == null)
                {
                    _staticDestination = raycastHits[i].point;
                    break;
                }
            }
        }

        protected override void OnCollisionEnter(Collision col)
        {
            if (!_flyCompleted)
            {
                if (col.contacts.Length > 0)
                {
                    // The rocket is moved to the first contact, and the destination is cleared so
                    // the effect spawns at the contact point.
                    transform.position = col.contacts[0].point;
                    _staticDestination = null;
                }
                FlyComplete();
                _flyCompleted = true;
            }
        }

        protected override void ShowVisualEffect()
        {
            if (VisualEffect == null)
                return;

            var obj = Instantiate(VisualEffect.gameObject) as GameObject;
            // The effect spawns at the raycast destination if one is set, otherwise at the
            // rocket's position.
            obj.transform.position = _staticDestination.HasValue ? _staticDestination.Value : transform.position;
        }
        #endregion
    }
}
