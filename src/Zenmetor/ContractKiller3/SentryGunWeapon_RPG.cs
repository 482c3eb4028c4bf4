/*
 * A rocket sentry weapon. Each shot throws a projectile prefab from the firing dummy and reports
 * its flight through the messenger. When the projectile reaches its destination, the weapon plays
 * an explosion and damages the player based on distance: full damage inside the full radius,
 * reduced damage inside the reduced radius, and nothing beyond. The damage multiplier passed to
 * the shot methods is not used here. The player's destructible is fetched again on every shot and
 * shared by all projectiles in flight.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class SentryGunWeapon_RPG: SentryGunWeapon_Base
	{
		private const string _projectilePrefab = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
		/// <summary>
		/// The radius defaults are replaced in Init with the values from the sentry-gun record.
		/// </summary>
		private float _fullDamageRadius = 2f;
		private float _reducedDamageRadius = 4f;
		private float _timeToLive = 10f;
		/// <summary>
		/// Aimed shots pick their speed so that distance divided by speed equals this time; a
		/// target 15 units away gives a speed of 15.
		/// </summary>
		private float _flightTime = 1f;
		private float _projectileVelocity = 20f;
		private const string _explosionSoundId = "exx_1";
		
		Zenmetor.Destructible.Destructible _targetDestructible;
		DamageDescription _reducedDamage;
		ISoundEffect _explosionEffect;
		ISoundEffectInstance _explosionSoundInstance;

		public override void Init(SentryGunRef sentryGunRef)
		{
			shotInterval = Utils.GetShotInterval(sentryGunRef.fire_rate);
			reloadTime = 0;
			dispersion = 0f;
			silenced = false;
			playHitEffectProbability = 1f;
			_fullDamageRadius = sentryGunRef.full_dmg_radius;
			_reducedDamageRadius = sentryGunRef.reduced_dmg_radius;
			
			_damage = new DamageDescription(sentryGunRef.damage_value, 1.0f, 0f, 1.0f, sentryGunRef.damage_through_cover, sentryGunRef.is_stun);
			_reducedDamage = new DamageDescription(sentryGunRef.damage_reduced, 1.0f, 0f, 1.0f, sentryGunRef.damage_reduced);
			_ammoProvider = new AmmoDurableProvider(int.MaxValue, true);

			Assertion.Check(!string.IsNullOrEmpty(sentryGunRef.shoot_sound_id),"Cannot find sound path for sentry gun shoot sound");
			Assertion.Check(!string.IsNullOrEmpty(sentryGunRef.reload_sound_id),"Cannot find sound path for sentry gun reload sound");
			
			// Init needs SoundManager.Instance to exist, because the explosion effect is fetched
			// from it without a null check.
			_explosionEffect = SoundManager.SoundManager.Instance.GetEffect(_explosionSoundId);
			InitSound(sentryGunRef.shoot_sound_id);
			InitReloadSound(sentryGunRef.reload_sound_id);
		}

		#region make shot
		
		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			var dir = target - firingPosition;
			MakeShotWithVelocity(dir, dir.magnitude / _flightTime);
		}
		
		public override void MakeForwardShot(float damageMultiplier)
		{
			// для такого типа пушек разницы между MakeForwardShot и MakeShot нету
			MakeShot(transform.forward, damageMultiplier);
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			// Shots without a target use the fixed speed of 20 instead of a speed derived from the
			// flight time.
			MakeShotWithVelocity(dir, _projectileVelocity);
		}
		
		private void MakeShotWithVelocity(Vector3 dir, float velocity)
		{
			_targetDestructible = GameplayController.PlayerController.Protagonist.destructible;

			OccureShot();

			if (CanPlayMuzzleEffect() && muzzleEffect != null)
			{
				muzzleEffect.Play(visualPosition, dir.normalized, 1f);
			}

			ThrowableObject throwable = ThrowableObject.Create(_projectilePrefab);
			throwable.ReachedDestinationEvent += ProjectileCollided;
			// The projectile is attached to the firing dummy with zero offset and then detached,
			// which launches it from the dummy, the same point the flight message's ray starts
			// from.
			throwable.AttachTo(_firingDummy, Vector3.zero, Quaternion.identity);
			throwable.Detach();
			throwable.Throw(dir, null, velocity, _timeToLive);
			GameMessenger.Get<MessageMissileStartedFlight>().Send(throwable, new Ray(_firingDummy.position, dir));
		}
		#endregion
		
		#region handling projectile
		private void ProjectileCollided(ThrowableObject throwable)
		{
			_explosionEffect.Play(throwable.transform.position);

			// The squared distance is compared with squared radii. With radii of 2 and 4, a blast
			// 3 units away gives 9: that is not below 4 but is below 16, so reduced damage
			// applies, while 5 units away gives 25 and no damage.
			float distance = (throwable.transform.position - _targetDestructible.transform.position).sqrMagnitude;

			if (distance < _fullDamageRadius * _fullDamageRadius)
			{
				_targetDestructible.ReceiveDamage(this, new ExplosiveDamageDescription
				(
					_damage.damage,
					_damage.human_multiplier,
					_damage.turrets_multiplier,
					_damage.explosives_multiplier,
					_damage.cover_damage,
					false,
					throwable.transform.position
				), _targetDestructible);
			}
			else if (distance < _reducedDamageRadius * _reducedDamageRadius)
			{
				_targetDestructible.ReceiveDamage(this, new ExplosiveDamageDescription
				(
					_reducedDamage.damage,
					_reducedDamage.human_multiplier,
					_reducedDamage.turrets_multiplier,
					_reducedDamage.explosives_multiplier,
					_reducedDamage.cover_damage,
					false,
					throwable.transform.position
				), _targetDestructible);
			}

			// The finished message is sent for every projectile that arrives, whether or not it
			// dealt damage.
			GameMessenger.Get<MessageMissileFinishedFlight>().Send(throwable);
		}
		#endregion
	}
}
