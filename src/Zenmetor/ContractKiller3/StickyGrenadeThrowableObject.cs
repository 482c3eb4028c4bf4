/*
 * Homing grenade that flies at constant speed toward its target's aim point, lifts along an arc
 * early in the flight and sticks to what it reaches. Throw records the start distance and a
 * fallback point, and Fly moves the grenade each step and detects contact. OnTargetCollision then
 * parents it to the hit object, disables its collider and raises StickEvent once, and a fuse
 * completes it afterwards.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
	public class StickyGrenadeThrowableObject : HomingThrowableObject 
	{
		public 			AnimationCurve 	flyingCurve;
		public 			AnimationCurve 	heightCurve;
		[Range (0.0f, 1.0f)]
		public 			float 			flyingUpDistance = 0.0f;
		public			LayerMask 		stickyLayers;
		
		private			float			_startDistanceToTarget = 0.0f;
		private			float			_currentHeight = 0.0f;
		private			float			_timeToExplosion = 2.0f;
		private			bool			_collidedWithTarget = false;
		private			float			_grenadeRadius = 0.0f;
		private			Transform		_targetTransform = null;
		private			Vector3			_lastTargetPosition;
		
		public			event 			Action<StickyGrenadeThrowableObject> StickEvent;
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		public override void Throw(Vector3 direction, Actor.DestructibleActor target, float throwStrength, float lifeTime)
		{
			base.Throw(direction, target, throwStrength, lifeTime);
			
			_grenadeRadius = (collider as SphereCollider).radius;
			// When the target is already destroyed there is nothing to stick to, so the grenade
			// aims 10 units along the throw direction from the protagonist's node.
			_targetTransform = _target.destructible.isDestructed ? null : _target.transform;
			_lastTargetPosition = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.transform.position + direction * 10.0f;
			_startDistanceToTarget = ( (_target.destructible.isDestructed ? _lastTargetPosition : _target.aimPoint) - transform.position ).magnitude;
			_currentHeight = 0.0f;
		}
		
		protected override void Fly()
		{
			if (_target.destructible.isDestructed == false)
			{
				_lastTargetPosition = _target.aimPoint;
			}
			else
			{
				_targetTransform = null;
			}
			
			Vector3 vector = _lastTargetPosition - transform.position;
			float dist = Mathf.Min(ConstantVelocity * Time.deltaTime, vector.magnitude);
			// Progress through the flight, not a distance: with a start distance of 10 and 4 left,
			// it is 0.6.
			float distToTarget = Mathf.Clamp01(1.0f - vector.magnitude / _startDistanceToTarget);
			
			_direction = vector.normalized;
			
			if (vector.sqrMagnitude <= dist * dist)
			{
				OnTargetCollision(null);
			}
			else
			{
				RaycastHit hit;
				// Casting the step plus the radius finds the surface the sphere would touch, and
				// dist is then shortened so the sphere stops against it.
				if (Physics.Raycast(transform.position, _direction, out hit, dist + _grenadeRadius, stickyLayers))
				{
					_targetTransform = hit.collider.transform;
					dist = hit.distance - _grenadeRadius;
					OnTargetCollision(null);
				}
			}
			
			transform.position += _direction * dist;
			
			// Only the height change since the last step is added, so the lift does not pile up.
			// With flyingUpDistance 0.5 and progress 0.25, flyingCurve is read at 0.5, and a
			// flyingUpDistance of 0 never enters this branch.
			if (distToTarget < flyingUpDistance)
			{
				float height = flyingCurve.Evaluate(distToTarget / flyingUpDistance) * heightCurve.Evaluate( _startDistanceToTarget );
				transform.position += Vector3.up * (height - _currentHeight);
				_currentHeight = height;
			}
		}
		
		protected override void OnTargetCollision ( Collision col )
		{
			if (_collidedWithTarget == false) 
			{
				_collidedWithTarget = true;
				StartTimer(_timeToExplosion);
				transform.parent = _targetTransform;
				Collider cl = transform.GetComponentInChildren<Collider> ();
				if(cl != null)
					cl.enabled = false;
				if (StickEvent != null)
					StickEvent.Invoke(this);
			}
		}
		
		protected override void OnFixedUpdate ()
		{
			if (_collidedWithTarget == false) 
			{
				base.OnFixedUpdate ();
			} else {
				// Once stuck, flight stops and the fuse, 2 s unless changed, counts down on real
				// time.
				_timeToExplosion -= Env.realTime.Delta;
				if (_timeToExplosion < 0.0f)
					FlyComplete();
			}
		}
	}
}
