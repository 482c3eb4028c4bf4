/*
 * Implements the drone rocket launcher. Each shot spawns a missile from a prefab at the firing
 * dummy, subscribes ProjectileCollided to its arrival and throws it. On arrival the player takes
 * full or reduced explosive damage depending on how close the impact was. Init must run first,
 * since it sets both damage tiers and both radii from the config. _targetDestructible is shared
 * weapon state, refreshed on each shot and read when a missile lands.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class DroneWeapon_RPG : IDroneWeapon
	{
		private const string _projectilePrefab = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
		private const string _explosionSoundId = "exx_1";
		
		private Destructible.Destructible _targetDestructible;

		private DamageDescription _reducedDamage;
		private ISoundEffect _explosionEffect;
		private ISoundEffectInstance _explosionSoundInstance;
		
		private float _fullDamageRadius    = 2f;
		private float _reducedDamageRadius = 4f;	
		
		private float _timeToLive = 10f;
		private float _flightTime = 1f;
		private float _projectileVelocity = 20f;
		
		public DroneWeapon_RPG()
		{}
		
		public override void Init( DroneRef sentryGunRef )
		{
			shotInterval = Utils.GetShotInterval(sentryGunRef.fire_rate);
			reloadTime   = 0.0f;
			dispersion   = 0.0f;
			silenced     = false;
			
			// The hit effect is always allowed for rockets, unlike the quality-scaled minigun.
			playHitEffectProbability = 1f;

			// These config values replace the 2 and 4 defaults.
			_fullDamageRadius = sentryGunRef.full_dmg_radius;
			_reducedDamageRadius = sentryGunRef.reduced_dmg_radius;

			_damage = new DamageDescription(
				sentryGunRef.damage_value,
				1.0f,
				0f,
				1.0f,
				sentryGunRef.damage_through_cover, // cover_damage
				sentryGunRef.is_stun,			   // stun 
				false			                   // critical
			);

			// For outer-ring damage, damage_reduced is used for both damage and cover damage, and
			// stun is off.
			_reducedDamage	= new DamageDescription(
				sentryGunRef.damage_reduced, 	// damage_value
				1.0f, 							// human_multiplier
				0f,			 					// turrets_multiplier
				1.0f,			 				// explosives_multiplier
				sentryGunRef.damage_reduced, 	// cover_damage
				false,			 				// stun
				false			 				// critical
			);

			_ammoProvider = new AmmoDurableProvider( int.MaxValue, true ); // auto reload
		}
		
		public override void MakeShotToTarget( Vector3 target, float damageMultiplier )
		{
			Vector3 shotDirection = target - firingPosition;
			// Speed is distance over flight time, so with the 1-second default a target 15 units
			// away gives 15 units per second. The direction is passed unnormalized.
			MakeShotWithVelocity( shotDirection, shotDirection.magnitude / _flightTime );
		}
		
		public override void MakeShot( Vector3 dir, float damageMultiplier)
		{
			// A free-aimed shot uses the fixed speed of 20. The damage multiplier is ignored on
			// both paths.
			MakeShotWithVelocity( dir, _projectileVelocity );
		}
		
		private void MakeShotWithVelocity( Vector3 dir, float velocity )
		{
			// The player is fetched again on every shot, and the impact handler uses whatever is
			// stored when the missile lands.
			_targetDestructible = GameplayController.PlayerController.Protagonist.destructible;
			
			OccureShot();	
			
			if( CanPlayMuzzleEffect() && muzzleEffect != null )
			{
				muzzleEffect.Play(visualPosition,dir.normalized,1f);
			}

			ThrowableObject missile =  ThrowableObject.Create(_projectilePrefab);
			
			missile.ReachedDestinationEvent += ProjectileCollided; 
			
			// Attaching at zero offset and then detaching places the missile at the firing dummy
			// before it is thrown.
			missile.AttachTo( _firingDummy, Vector3.zero, Quaternion.identity);
			missile.Detach();
			// The missile is thrown with no target and a 10-second time to live.
			missile.Throw(dir, null, velocity, _timeToLive);
			
			GameMessenger.Get<MessageMissileStartedFlight>().Send(missile, new Ray(_firingDummy.position, dir));
		}
		
		private void ProjectileCollided(ThrowableObject throwable)
		{
			// Comparing squared distance with squared radii avoids a square root. With radii 2 and
			// 4, an impact 3 units away gives 9, which is not under 4 but is under 16, so reduced
			// damage applies. At 5 units the value is 25, so no damage. A distance exactly on a
			// radius falls to the next tier.
			float distance = (throwable.transform.position - _targetDestructible.transform.position).sqrMagnitude;
			
			if(distance < _fullDamageRadius*_fullDamageRadius)
			{
				// Stun is passed as false in both tiers, whatever is_stun held in the config.
				_targetDestructible.ReceiveDamage(
					this, 
					new ExplosiveDamageDescription(
						_damage.damage,
						_damage.human_multiplier,
						_damage.turrets_multiplier,
						_damage.explosives_multiplier,
						_damage.cover_damage,
						false,
						 throwable.transform.position
					), 
					_targetDestructible
				);
			}
			else if(distance	< _reducedDamageRadius*_reducedDamageRadius)
			{
				_targetDestructible.ReceiveDamage(
					this, 
					new ExplosiveDamageDescription(
						_reducedDamage.damage,	// damage_value
						_reducedDamage.human_multiplier,			// human_multiplier
						_reducedDamage.turrets_multiplier,			// turrets_multiplier
						_reducedDamage.explosives_multiplier,			// explosives_multiplier
						_reducedDamage.cover_damage,			// cover_damage
						false,			// stun
						throwable.transform.position
					), 
					_targetDestructible
				);
			}

			// This is sent for every arrival, including misses outside both radii.
			GameMessenger.Get<MessageMissileFinishedFlight>().Send(throwable);
		}
	}
}
