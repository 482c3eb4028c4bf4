/*
 * A destructible car that tracks damage per part (windows, wheels, door locks, headlights) on top
 * of the base Destructible hit points. Awake makes all child rigid bodies kinematic, and Activate
 * then makes them dynamic, stops the car's own colliders hitting each other, resets the visuals
 * and starts the alarm. ReceiveDamage lets the base class apply damage first, then sends explosive
 * damage to every part and other damage to the part that was hit, and it calls Explode when the
 * result is Destructed. Explode runs once: it breaks every remaining part, swaps in the destroyed
 * model, plays the explosion sound, stops the alarm and schedules OnAfterExplosion to fling the
 * doors loose.
 */
using System;
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class DestructibleCar : Zenmetor.Destructible.Destructible
	{
		[Serializable]
		public class Window
		{
			public int hitPoints;
			public GameObject unbroken;
			public GameObject broken;
		}

		[Serializable]
		public class Wheel
		{
			public int hitPoints;
			public GameObject gameObject;
		}

		[Serializable]
		public class Door
		{
			/// <summary>
			/// Damage the door's lock absorbs before its FixedJoint is removed and its hinge limits
			/// are widened by the two deltas below.
			/// </summary>
			public int lockHitPoints;
			public float jointMinLimitDelta;
			public float jointMaxLimitDelta;
			public GameObject gameObject;
		}

		public GameObject chassis;
		public Door[] doors;
		public Window[] windows;
		public Wheel[] wheels;
		public GameObject[] headlights;
		public GameObject emergencyLights;
		public GameObject baseModel;
		public GameObject destroyedModel;
		public GameObject lampsModel;

		public GameObject fxEngineSmokePrefab;

		/// <summary>
		/// Read-only view of the base class hp.
		/// </summary>
		public float hitPoints { get { return hp; } }

		private const float StartupDrag = 25;
		private const float StartupDragDuration = 2F;
		
		private bool _isExploded = false;

		/// <summary>
		/// Angular rate of the emergency light flashing in Update, set in Activate.
		/// </summary>
		private float _emergencyOmega;
        private Zenmetor.SoundManager.ISoundEffectInstance _iAlarmSound;

		private Zenmetor.SoundManager.ISoundEffect _explosionSound;
		private Zenmetor.SoundManager.ISoundEffect _windowCrashSound;

		/// <summary>
		/// Makes each pair of enabled child colliders ignore each other so the car's parts do not
		/// push against one another; this costs n squared calls. Colliders that are disabled at the
		/// time of the call are left out.
		/// </summary>
		private void DisableLocalCollisions()
		{
			Collider[] colliders = GetComponentsInChildren<Collider>();

			foreach (Collider c1 in colliders)
			{
				if (c1.enabled)
				{
					foreach (Collider c2 in colliders)
					{
						if (c2.enabled && c1 != c2)
						{
							Physics.IgnoreCollision(c1, c2);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Turns off every collider under the wheel except the one on the wheel object itself, and
		/// returns true if there was at least one other collider.
		/// </summary>
		private bool DisableConvexColliders(Wheel wheel)
		{
			bool result = false;
			Collider compoundCollider = wheel.gameObject.collider;
			Collider[] colliders = wheel.gameObject.GetComponentsInChildren<Collider>();
			
			foreach (Collider c in colliders)
			{
				if (c != compoundCollider)
				{
					c.enabled = false;
					result = true;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Mirror of DisableConvexColliders: turns the extra colliders on and returns whether any
		/// exist.
		/// </summary>
		private bool EnableConvexColliders(Wheel wheel)
		{
			bool result = false;
			Collider compoundCollider = wheel.gameObject.collider;
			Collider[] colliders = wheel.gameObject.GetComponentsInChildren<Collider>();
			
			foreach (Collider c in colliders)
			{
				if (c != compoundCollider)
				{
					c.enabled = true;
					result = true;
				}
			}
			
			return result;
		}
		
		private void DisableAllRigidbodies()
		{
			// Includes inactive children, so parts that are hidden now are also frozen or freed.
			Rigidbody[] bodies = transform.GetComponentsInChildren<Rigidbody>(true);

			foreach (Rigidbody rb in bodies)
			{
				rb.isKinematic = true;
			}
		}

		private void EnableAllRigidbodies()
		{
			Rigidbody[] bodies = transform.GetComponentsInChildren<Rigidbody>(true);

      		foreach (Rigidbody rb in bodies)
			{
				rb.isKinematic = false;
			}
		}

		/// <summary>
		/// Releases the sound handles this car holds; the alarm instance is stopped before it is
		/// disposed.
		/// </summary>
		protected void OnDestroy()
		{
			if(_windowCrashSound != null)
			{
				_windowCrashSound.Dispose();
			}
			
			if (_explosionSound != null)
			{
            	_explosionSound.Dispose();
			}
			
			if(_iAlarmSound != null)
			{
            	_iAlarmSound.Stop();
            	_iAlarmSound.Dispose();
			}
		}

		protected override void Awake()
		{
			base.Awake();

			DisableAllRigidbodies();
		}

		public void Activate()
		{
			EnableAllRigidbodies();
			DisableLocalCollisions();
			
			for (int i = 0; i < wheels.Length; ++i)
			{
				if (EnableConvexColliders(wheels[i]))
				{
					DisableConvexColliders(wheels[i]);
				}
			}
			
			// Integer arguments select the int overload, whose upper bound is exclusive, so the
			// rate is 10 or 11.
			_emergencyOmega = UnityEngine.Random.Range(10, 12);
			
			for(int i = 0; i < windows.Length; ++i)
			{
				windows[i].broken.SetActive(false);
			}

			if (destroyedModel)
			{
				destroyedModel.SetActive(false);
			}

			if (lampsModel)
			{
				lampsModel.SetActive(true);
			}

			if (emergencyLights)
			{
				Projector projector = emergencyLights.GetComponent<Projector>();
				projector = projector ? projector : emergencyLights.GetComponentInChildren<Projector>();

				if (projector)
				{
					// Working on a copy keeps the light direction and position written below from
					// changing the shared material asset.
					projector.material = Instantiate(projector.material) as Material;
					projector.material.SetVector("_LightDir", projector.transform.forward);
					projector.material.SetVector("_LightPos", projector.transform.position);
				}
				
				// The effect handle is disposed at the end of the block, while the spawned
				// instance stays in _iAlarmSound until Explode or OnDestroy releases it.
				using (Zenmetor.SoundManager.ISoundEffect alarmEffect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect("car_alarm"))
				{
		            _iAlarmSound = alarmEffect.SpawnInstance();
					if (_iAlarmSound != null)
					{
						_iAlarmSound.position = transform.position;
		            	_iAlarmSound.Play();
					}
				}
			}

			if (emergencyLights)
			{
				Destroy(emergencyLights.gameObject);
				emergencyLights = null;
			}
		}

		protected void Update()
		{
			if (emergencyLights)
			{
				// The lights are on while the sine is positive; with a rate of 10 a full on/off
				// cycle lasts 2π/10, about 0.63 s. After the explosion they stay off.
				bool flipLights = Mathf.Sin(_emergencyOmega * Time.time) > 0 && !_isExploded;
				if (flipLights)
				{
					if (!emergencyLights.activeSelf)
					{
						emergencyLights.SetActive(true);
					}
				}
				else if (emergencyLights.activeSelf)
				{
					emergencyLights.SetActive(false);
				}
			}
		}
		
		public override DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			// The base class applies the damage first, so hp is already reduced when the part
			// handlers compare it with two thirds of maxHP.
			DamageResult result = base.ReceiveDamage(weapon, damage, hitable);

			if (damage is ExplosiveDamageDescription)
			{
				ExplosiveDamage(damage as ExplosiveDamageDescription, hitable);
			}
			else
			{
				ProjectileDamage(damage, hitable);
			}

			if (result == DamageResult.Destructed)
	        {
	          Explode();
	        }

	        return result;
		}

		private void DamageWheel(Wheel wheel, int damage)
		{
			wheel.hitPoints -= damage;

			// Every caller passes only wheels that still have positive hit points, so the shrink
			// happens once per wheel; for example, a radius of 0.4 becomes 0.3.
			if (wheel.hitPoints <= 0)
			{
				wheel.gameObject.GetComponent<SphereCollider>().radius *= 0.75f;
			}
		}

		private void DamageWindow(Window window, int damage)
		{
			window.hitPoints -= damage;

			if (window.hitPoints <= 0)
			{
				window.unbroken.SetActive(false);
				window.broken.SetActive(true);
				
				// The window sound effect is fetched on the first break and reused for every later
				// window.
				if (_windowCrashSound == null)
				{
					_windowCrashSound = Zenmetor.SoundManager.SoundManager.Instance.GetEffect("car_window");
				}
				
				if (_windowCrashSound != null)
				{
					_windowCrashSound.Play(window.broken.transform.position);
				}
			}
		}

		private void DamageDoor(Door door, int damage)
		{
			door.lockHitPoints -= damage;

			if (door.lockHitPoints <= 0)
			{
				// Removing the FixedJoint leaves the door free to swing on its HingeJoint.
				FixedJoint joint = door.gameObject.GetComponent<FixedJoint>();
				
				if (joint)
				{
					Destroy(joint);
				}
				
				// Limits change only when a delta is set; for example, a min of -10 with a min
				// delta of -60 becomes -70.
				if (door.jointMinLimitDelta != 0 || door.jointMaxLimitDelta != 0)
				{
					HingeJoint hinge = door.gameObject.GetComponent<HingeJoint>();
					
					if (hinge)
					{
						JointLimits limits = hinge.limits;
						limits.min += door.jointMinLimitDelta;
						limits.max += door.jointMaxLimitDelta;
						hinge.limits = limits;
					}
				}
			}
		}

		/// <summary>
		/// The damage value is ignored, so any hit switches the headlight off.
		/// </summary>
		private void DamageHeadlight(GameObject headlight, int damage)
		{
			if (headlight)
			{
				headlight.SetActive(false);
			}
		}
		
		private void Explode()
		{
			if (_isExploded)
			{
				return;
			}

			_isExploded = true;

			// Removing this joint lets the chassis move on its own.
			FixedJoint chassisJoint = chassis.GetComponent<FixedJoint>();
			
			if (chassisJoint)
			{
				Destroy(chassisJoint);
			}

			var fxExplosionTransform = Utils.FindChildTransform(gameObject.transform, "FxExplosion");
			// The explosion sound plays at the FxExplosion child if one exists, otherwise at the
			// car itself.
			GameObject g = fxExplosionTransform ? fxExplosionTransform.gameObject : null;

			if (!g)
			{
				g = gameObject;
			}
			
			for (int i = 0; i < wheels.Length; ++i)
			{
				if (wheels[i].hitPoints > 0)
				{
					// Passing the remaining hit points as the damage drives each part to exactly
					// zero, which triggers its broken behaviour.
					DamageWheel(wheels[i], wheels[i].hitPoints);
				}
				
				Joint joint = wheels[i].gameObject.GetComponent<Joint>();
				
				if(joint)
				{
					// Joints then break under twice the wheel's mass; for example, a 20 kg wheel
					// gets limits of 40.
					joint.breakForce = wheels[i].gameObject.rigidbody.mass * 2;
					joint.breakTorque = wheels[i].gameObject.rigidbody.mass * 2;
				}
			}

			for (int i = 0; i < windows.Length; ++i)
			{
				if (windows[i].hitPoints > 0)
				{
					DamageWindow(windows[i], windows[i].hitPoints);
				}
			}

			for (int i = 0; i < doors.Length; ++i)
			{
				if (doors[i].lockHitPoints > 0)
				{
					DamageDoor(doors[i], doors[i].lockHitPoints);
				}
			}
			
			for (int i = 0; i < wheels.Length; ++i)
			{
				// When a wheel has extra child colliders, they are switched on and the collider on
				// the wheel object itself is removed.
				if (EnableConvexColliders(wheels[i]))
				{
					Destroy(wheels[i].gameObject.collider);
				}
			}

			for (int i = 0; i < headlights.Length; ++i)
			{
				DamageHeadlight(headlights[i], int.MaxValue);
			}

			if (baseModel)
			{
				baseModel.SetActive(false);
			}

			if (destroyedModel)
			{
				destroyedModel.SetActive(true);
			}

			if (lampsModel)
			{
				lampsModel.SetActive(false);
			}
			
			Invoke("OnAfterExplosion", 0.125f); // deferred explosion to give time to set damage

			// The explosion sound is kept in a field so that OnDestroy disposes it.
			_explosionSound = Zenmetor.SoundManager.SoundManager.Instance.GetEffect("exx_car");
			if (_explosionSound != null)
			{
				_explosionSound.Play(g.transform.position);
			}
			
			if (_iAlarmSound != null)
			{
				_iAlarmSound.Stop();
				_iAlarmSound.Dispose();
				// Clearing the field keeps OnDestroy from stopping and disposing the alarm a
				// second time.
				_iAlarmSound = null;
			}
		}

		/// <summary>
		/// Each door that still has a hinge loses it and gets an impulse torque in a random
		/// direction, with a size of half its mass; for example, 10 kg gives 5. Doors without a
		/// hinge are left alone.
		/// </summary>
		private void OnAfterExplosion()
		{
			for (int i = 0; i < doors.Length; ++i)
			{
				HingeJoint joint = doors[i].gameObject.GetComponent<HingeJoint>();
				
				if (joint)
				{
					Destroy(joint);
					
					Vector3 torque = new Vector3(
						UnityEngine.Random.Range(-1.0F, 1.0F),
						UnityEngine.Random.Range(-1.0F, 1.0F),
						UnityEngine.Random.Range(-1.0F, 1.0F));
					
					doors[i].gameObject.rigidbody.AddTorque(
						torque.normalized * doors[i].gameObject.rigidbody.mass * 0.5f,
						ForceMode.Impulse);
				}
			}
		}

		private void ShowEngineSmoke()
		{
			// Clearing the prefab after the first spawn limits the smoke to one instance. If there
			// is no FxEngineSmoke child, nothing is spawned and a later call tries again.
			if (fxEngineSmokePrefab)
			{
				var hoodFxChild = Utils.FindChildTransform(gameObject.transform,
					"FxEngineSmoke");
				GameObject hoodFxTransform = hoodFxChild ? hoodFxChild.gameObject : null;

				if (hoodFxTransform)
				{
					GameObject newEngineSmoke = Instantiate(
							fxEngineSmokePrefab,
							hoodFxTransform.transform.position,
							hoodFxTransform.transform.rotation)
							as GameObject;
					
					newEngineSmoke.transform.parent = hoodFxTransform.transform;
					fxEngineSmokePrefab = null;
				}
			}
		}

		private void ProjectileDamage(DamageDescription damage, Hitable hitable)
		{
			// Each part list stops at the first object that matches what was hit; the cast drops
			// the fractional part of explosives_damage.
			for (int i = 0; i < wheels.Length; ++i)
			{
				if (hitable.gameObject == wheels[i].gameObject)
				{
					if (wheels[i].hitPoints > 0)
					{
						DamageWheel(wheels[i], (int)damage.explosives_damage);
					}
					break;
				}
			}

			for (int i = 0; i < windows.Length; ++i)
			{
				if (hitable.gameObject == windows[i].unbroken)
				{
					if (windows[i].hitPoints > 0)
					{
						DamageWindow(windows[i], (int)damage.explosives_damage);
					}
					break;
				}
			}
			
			Transform t = hitable.transform;
			for (int i = 0; i < doors.Length; ++i)
			{
				// The explicit bool test skips the door match when the hit has no transform.
				if ((bool)t && t.gameObject == doors[i].gameObject)
				{
					if (doors[i].lockHitPoints > 0)
					{
						DamageDoor(doors[i], (int)damage.explosives_damage);
					}
					break;
				}
			}

			for (int i = 0; i < headlights.Length; ++i)
			{
				if (hitable.gameObject == headlights[i])
				{
					DamageHeadlight(headlights[i], int.MaxValue); // turn off as well when we're aiming for it.
				}
			}

			// Smoke starts once hp falls below two thirds of maxHP; for example, with maxHP 300 it
			// starts below 200.
			if (hp < maxHP * 2f / 3f)
			{
				ShowEngineSmoke();
			}
		}

		private void ExplosiveDamage(ExplosiveDamageDescription damage, Hitable hitable)
		{
			// Shut down all damageable part with explosive damage
			for (int i = 0; i < windows.Length; ++i)
			{
				if (windows[i].hitPoints > 0)
				{
					DamageWindow(windows[i], windows[i].hitPoints);
				}
			}

			for (int i = 0; i < headlights.Length; ++i)
			{
				if (headlights[i])
				{
					DamageHeadlight(headlights[i], int.MaxValue);
				}
			}

			// this is just a way to damage all the other parts proportionally
			for (int i = 0; i < doors.Length; ++i)
			{
				if (doors[i].lockHitPoints > 0)
				{
					DamageDoor(doors[i], (int)damage.explosives_damage);
				}
			}

			for (int i = 0; i < wheels.Length; ++i)
			{
				if (wheels[i].hitPoints > 0)
				{
					DamageWheel(wheels[i], (int)damage.explosives_damage);
				}
			}
			
			if (hp < maxHP * 2f / 3f)
			{
				ShowEngineSmoke();
			}
		}
	}
}
