/*
 * A minigun sentry weapon that damages the player directly instead of firing projectiles. Init
 * takes the fire rate, damage and sounds from the sentry-gun record and sets no reload time and
 * unlimited ammo. Each shot runs the base shot, sends a message that an enemy shot at the player,
 * and then, if the multiplier is positive, applies the configured damage to the player's
 * destructible. The shot direction is only handed to the base shot; this class does not use it to
 * decide whether the player takes damage.
 */
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	public class SentryGunWeapon_Minigun : SentryGunWeapon_Base
	{
		private Destructible.Destructible _playerDestructible;
		private Unit _owner;

		public override void Init(Model.SentryGunRef sentryGunRef)
		{
			shotInterval = Utils.GetShotInterval(sentryGunRef.fire_rate);
			reloadTime = 0;
			dispersion = 0f;
			silenced = false;
			playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
			
			_damage = new DamageDescription(sentryGunRef.damage_value, 1.0f, 0f, 1.0f, sentryGunRef.damage_through_cover, sentryGunRef.is_stun);

			_ammoProvider = new AmmoDurableProvider(int.MaxValue, false);
		
			Assertion.Check(!string.IsNullOrEmpty(sentryGunRef.shoot_sound_id), "Cannot find sound path for sentry gun shoot sound");
			Assertion.Check(!string.IsNullOrEmpty(sentryGunRef.reload_sound_id), "Cannot find sound path for sentry gun reload sound");
			InitSound(sentryGunRef.shoot_sound_id);
			InitReloadSound(sentryGunRef.reload_sound_id);
		}
		
		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			base.MakeShot(dir, damageMultiplier);

			// The owner is cast to Unit once and cached; if the owner is not a Unit, null is sent.
			if (_owner == null)
			{
				_owner = owner as Unit;
			}
			GameMessenger.Get<MessageEnemyShootToPlayer>().Send(_owner);

			// The multiplier only switches damage on or off: 0.01 deals the full _damage amount
			// and 0 deals none.
			if (damageMultiplier > float.Epsilon)
			{
				DealDamage(false);
			}
		}
		
		public override void MakeForwardShot(float damageMultiplier)
		{
			Vector3 dispersedDir = transform.forward;
			// Adds a random offset of length at most 0.03 to the unit forward vector, which tilts
			// the shot by at most about 1.7 degrees.
			dispersedDir += 0.03f * Random.insideUnitSphere;
			
			MakeShot(dispersedDir, damageMultiplier);
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			Vector3 dir = target - firingPosition;
			MakeShot(dir, damageMultiplier);
		}

		private void DealDamage(bool stationaryDamage)
		{
			if (_playerDestructible == null)
			{
				// The player's destructible is looked up on the first damage and then reused.
				_playerDestructible = GameplayController.PlayerController.Protagonist.destructible;
			}
			
			// A fixed 50 is used only for stationary damage; the one call in this class passes
			// false, so the configured amount applies.
			float damage = stationaryDamage ? 50f : _damage.damage;
			ProjectileDamageDescription projectileDamageDescription =
				new ProjectileDamageDescription(damage, _damage.human_multiplier, _damage.turrets_multiplier, _damage.explosives_multiplier,
					_damage.cover_damage, _damage.stun, _damage.critical, transform.forward, _playerDestructible.transform.position);
				
			_playerDestructible.ReceiveDamage(this, projectileDamageDescription);
		}
	}
}
