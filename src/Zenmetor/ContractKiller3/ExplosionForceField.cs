/*
 * Applies a radial, partly upward force on each physics step to every rigidbody within maxRadius
 * on the affected layers. The force is scaled by a strength curve over elapsed time and a falloff
 * curve over distance.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ExplosionForceField : MonoBehaviour
    {
        public AnimationCurve strengthCurve = new AnimationCurve();
        public AnimationCurve distanceCurve = new AnimationCurve();
        public float strengthMultiplier = 1.0f;
        public float maxRadius = 10.0f;
        public LayerMask layersAffected = new LayerMask();
        public float upwardsModifier;

        private float time = 0.0f;

        protected void FixedUpdate()
        {
            var colliders = Physics.OverlapSphere(transform.position, maxRadius, layersAffected);
            var strength = strengthCurve.Evaluate( time ) * strengthMultiplier;
            // Distinct makes a body with several colliders receive the force only once.
            foreach( var eachBody in (from eachCollider in colliders
                                      select eachCollider.attachedRigidbody
                                      into eachBody
                                      where eachBody != null
                                      select eachBody).Distinct() ) {
                var dir = eachBody.transform.position - transform.position;
                var distance = dir.magnitude;
                // Distance is normalized to 0..1 for the falloff curve; with maxRadius 10, a body
                // 5 away samples the curve at 0.5.
                var relativePosInRadius = Mathf.Clamp01( distance / maxRadius );
                var s = distanceCurve.Evaluate( relativePosInRadius ) * strength;
                // The horizontal direction is normalized, then y is set to upwardsModifier and
                // normalized again, so a modifier of 1 tilts the push 45 degrees up.
                dir.y = 0;
                dir.Normalize();
                dir.y = upwardsModifier;
                dir.Normalize();
                eachBody.AddForceAtPosition(dir * s, eachBody.transform.position, ForceMode.Force);

            }
            time += Time.deltaTime;
        }
    }
}
