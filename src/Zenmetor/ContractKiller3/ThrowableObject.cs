/*
 * Base projectile: a kinematic physics object moved by code. It finishes by raising
 * ReachedDestinationEvent, spawning its optional visual and physical effects at its position and
 * destroying itself. Throw stores speed and lifetime and starts a timer, so the object completes
 * after lifeTime even if nothing else ends its flight.
 */
using UnityEngine;
using System;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class ThrowableObject : MonoBehaviour
	{
		//config
		public			VisualEffect 	VisualEffect;
		public			AutoDestroyObject 	PhysicalEffect;
		
		public			event Action<ThrowableObject> ReachedDestinationEvent;
		
		protected 		float 			ConstantVelocity{ get; private set;}
		protected		float			LifeTime{get; private set;}
		
		protected virtual void Awake()
		{
			Assertion.Check(collider != null, "Object {0} must have collider attached", gameObject.name);
			Assertion.Check(rigidbody != null, "Object {0} must have rigid body attached", gameObject.name);
		}
		
		protected virtual void Start()
		{
			// Kinematic, so physics forces do not move it and its position comes from code such as
			// a subclass's Fly.
			rigidbody.isKinematic = true;
		}
		
		protected virtual void OnDestroy()
		{
			StopAllCoroutines ();
			// Clearing the event drops handlers such as the one the weapon registers in
			// PrepareThrowableObject.
			ReachedDestinationEvent = null;
		}
		
		protected virtual void FixedUpdate()
		{
			
		}
		
		public static ThrowableObject Create(string prefabPath)
		{
			GameObject obj = Utils.LoadAndInstantiate(prefabPath);
			// GetComponent returns null if the prefab has no ThrowableObject component.
			return obj.GetComponent<ThrowableObject>();
		}
		
		public void AttachTo(Transform parent, Vector3 position, Quaternion rotation)
		{
			transform.parent = parent;
			transform.localPosition = position;
			transform.localRotation = rotation;
		}
		
		public void Detach()
		{
			transform.parent = null;
		}
		
		public virtual void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float velocity, float lifeTime)
		{
			ConstantVelocity = velocity;
			LifeTime = lifeTime;
			
			StartTimer(LifeTime);
		}
		
		protected virtual void OnCollisionEnter(Collision col)
		{
		}
		
		protected void FlyComplete()
		{
			// The event fires before Destroy, so handlers can still read the object's position.
			if (ReachedDestinationEvent != null)
				ReachedDestinationEvent.Invoke(this);
			ShowVisualEffect();
			CreatePhysicalEffect();
			Destroy(gameObject);
		}
		
		protected virtual void ShowVisualEffect()
		{
			if(VisualEffect == null) return;
			GameObject obj = Instantiate(VisualEffect.gameObject) as GameObject;
			obj.transform.position = transform.position;
		}
		
		private void CreatePhysicalEffect()
		{
			if(PhysicalEffect == null) return;
			GameObject obj = Instantiate(PhysicalEffect.gameObject) as GameObject;
			obj.transform.position = transform.position;
		}
		
		protected void StartTimer (float time)
		{
			// The coroutine runs on this object and is stopped by StopAllCoroutines in OnDestroy.
			StartCoroutine(CoroutineUtils.WaitFor(time, () => {
				FlyComplete();
			}));
		}
	}
}
