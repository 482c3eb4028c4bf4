/*
 * Player weapon whose shot throws an object taken from the player's consumable weapon controller
 * instead of calling the base shot. SetDescriptor lets the base configure everything, then
 * replaces the ammo provider and looks up the throwable weapon by consumable type. MakeShot places
 * the object in front of the camera, throws it, and then runs the shared shot bookkeeping.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerConsumableAmmoWeapon : PlayerWeapon
	{
		/// <summary>
		/// Spawn offsets along the camera's forward, right and up axes. The defaults put the object
		/// 1 unit ahead, 0.2 to the right and 0.1 below the camera.
		/// </summary>
		public float forwardFireDummyOffset = 1;
		public float rightFireDummyOffset = 0.2f;
		public float upFireDummyOffset = -0.1f;

		private ThrowableWeapon _consumableWeapon;

		public float throwing_object_lifetime { get; private set; }
		public float throw_strength { get; private set; }

		public override void SetDescriptor(PlayerWeaponDescriptor descriptor)
		{
			base.SetDescriptor(descriptor);

			throwing_object_lifetime = descriptor.throwing_object_lifetime;
			throw_strength = descriptor.throw_strength;

			bool needsTimer = false;
			// Replaces the durable provider that base.SetDescriptor just created, so the base call
			// must come first. The third argument is true when clip_size is 0.
			_ammoProvider = new AmmoConsumableProvider(descriptor.clip_size, needsTimer, descriptor.clip_size == 0, descriptor.consumableType);

			_consumableWeapon = GameplayController.PlayerController.ConsumableWeaponController.GetPlayerWeapon(descriptor.consumableType);
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			ThrowableObject throwableObject = _consumableWeapon.PrepareThrowableObject();

			Transform cameraTransform = GameplayController.PlayerController.PlayerCameraController.Camera.transform;
			// The object is detached (null parent) at the offset spawn point and faces the shot
			// direction.
			throwableObject.AttachTo(null, cameraTransform.position + cameraTransform.forward * forwardFireDummyOffset + cameraTransform.right * rightFireDummyOffset + cameraTransform.up * upFireDummyOffset, Quaternion.LookRotation(dir));
			throwableObject.Throw(dir, null, throw_strength, throwing_object_lifetime);

			// Runs the inherited shot bookkeeping: the ammo message, the shoot animation and the
			// ShotOccured listeners.
			OccureShot();

			if(CanPlayMuzzleEffect() && muzzleEffect != null)
			{
				muzzleEffect.Play(this.visualPosition, dir, 1f);
			}
		}		
	}
}
