/*
 * Rocket launcher weapon that deals area damage where its projectile lands. On arrival it first
 * runs the base handler, which damages every actor in the owner's current room within the affected
 * radius. It then damages explosive objects found by a physics radius query around the same point,
 * and finally broadcasts an explosion message.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Destructible;
using Zenmetor.Actor;
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	public class LawRocketWeapon : ThrowableWeapon
	{
		private float									_affectedRadius;
		
		public void Init(LawRocketWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
		{
			base.Init(weaponRef, unit, sounds);
			_affectedRadius = weaponRef.affected_radius;
		}
		
		protected override List<DestructibleActor> GetAffectedActors(ThrowableObject throwable)
		{
			Vector3 center = throwable.transform.position;
			// Actors come only from the room the owner is in, so nothing outside that room is hit
			// by this list.
			return (owner as Unit).roomBehaviour.CurrentRoom.UnitController.GetActorsInRadius(center, _affectedRadius);
		}
		
		protected override bool IsAcceptableUnitType(Actor.DestructibleActor actor)
		{
			return true;
		}
		
		protected override void OnReachDestination (ThrowableObject throwable)
		{
			base.OnReachDestination (throwable);
			
			if (_affectedRadius > 0.0f) 
			{
				var results = Utils.GetObjectsInRadius (_affectedRadius, throwable.transform.position);
				if (results.Length > 0) 
				{
					ExplosiveActor[] explosiveActors = GetAffectedExplosive(results);
					foreach (ExplosiveActor explosive in explosiveActors) {
						explosive.destructible.ReceiveDamage (this, _damage, explosive.destructible);
					}
					
				}
				
			}
			// This message is sent on every arrival, even when the radius is 0 and no explosive
			// search ran.
			GameMessenger.Get<MessageExplosionOccured> ().Send ();
		}
	}
}
