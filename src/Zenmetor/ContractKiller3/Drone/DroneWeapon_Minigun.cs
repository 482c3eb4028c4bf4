/*
 * Implements the drone minigun as an AmmoWeapon. Init takes the shot interval, damage and stun
 * settings from the drone config and uses a provider given int.MaxValue as its count. Each
 * MakeShot jitters the direction, fires through the base weapon and notifies listeners that an
 * enemy shot at the player. It then applies damage straight to the protagonist's Destructible
 * instead of resolving a hit.
 */
using System;
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Drone
{
	public class DroneWeapon_Minigun : IDroneWeapon
	{
		private Destructible.Destructible _playerDestructible;
		
		private Unit _owner; 
		
		public DroneWeapon_Minigun()
		{}
		public override void Init( DroneRef droneRef )
		{
			// init fields
			shotInterval = Utils.GetShotInterval( droneRef.fire_rate );
			reloadTime   = 0.0f;
			dispersion   = 0.0f;
			silenced     = false;

			// The hit-effect chance follows the current quality settings.
			playHitEffectProbability  = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
			
			// init damage description
			_damage = new DamageDescription(
				droneRef.damage_value, 			// damage
				1.0f,			 			// human_multiplier
				0f,			 				// turrets_multiplier
				1.0f,			 			// explosives_multiplier
				droneRef.damage_through_cover,	// cover_damage
				droneRef.is_stun,			 	// stun
				false			 			// critical
			);
			
			// create provider
			_ammoProvider = new AmmoDurableProvider( int.MaxValue, false );
		}

		public override void MakeShot( Vector3 dir, float damageMultiplier )
		{
			// This adds a random offset of length up to 0.03. For a normalized direction from
			// MakeShotToTarget, that tilts the shot by at most about 1.7 degrees.
			Vector3 corruptedDir = dir + UnityEngine.Random.insideUnitSphere * 0.03f;

			base.MakeShot( corruptedDir, damageMultiplier );
			if(_owner == null)
			{
				// The owner is cast to Unit once and cached for every later message.
				_owner = owner as Unit;
			}
			GameMessenger.Get<MessageEnemyShootToPlayer>().Send( _owner );
			
			
			// The multiplier only decides whether damage is dealt. The amount is not scaled by it,
			// and the player is hit regardless of where the jittered shot goes.
			if( damageMultiplier > float.Epsilon )
			{
				DealDamage(false);
			}
		}
		
		public override void MakeShotToTarget( Vector3 target, float damageMultiplier )
		{
			Vector3 shotDirection = target - firingPosition;
			
			MakeShot( shotDirection.normalized, damageMultiplier );
		}
		
		private void DealDamage(bool stationaryDamage)
		{
			// The player's Destructible is looked up on the first hit and reused afterwards.
			if( _playerDestructible == null )
			{
				_playerDestructible = GameplayController.PlayerController.Protagonist.destructible;
			}
			
			// Passing true uses a flat 50 instead of the configured damage. This class only passes
			// false.
			float damage = stationaryDamage?50f/*stationary damage const*/:_damage.damage;
			
			// The damage direction is the weapon's forward, and the hit point is the player's
			// position.
			var damageDesc = new ProjectileDamageDescription( damage, 
												_damage.human_multiplier, 
												_damage.turrets_multiplier,
												_damage.explosives_multiplier,
												_damage.cover_damage,
												_damage.stun,
												_damage.critical,
												transform.forward, 
												_playerDestructible.transform.position,
												1f
											);
			_playerDestructible.ReceiveDamage( this, damageDesc, null );
		}
	}
}
