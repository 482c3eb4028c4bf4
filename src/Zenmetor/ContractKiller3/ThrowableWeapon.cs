/*
 * Base for weapons the player throws. Init copies range, damage and sound ids from the config.
 * Prepare and Throw hand the work to the owner's throwingBehaviour, play sounds, and create a
 * fresh ThrowableObject with OnReachDestination subscribed to it. When the object arrives,
 * GetAffectedActors and IsAcceptableUnitType, overridable by subclasses, decide what is hit, and
 * the base applies damage, broadcasts the landing and plays the impact sound. Prepare, Hide and
 * Throw cast the owner to PlayerUnit.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Destructible;
using Zenmetor.Actor;
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	public class ThrowableWeapon : Weapon
	{
		public 			string 		Id 					{get; private set;}
		public 			float		Range 				{get; private set;}
		
		protected 		string							_throwSoundId;

		protected		ThrowableWeaponSounds			_throwableSounds = null;
		
		protected		MessageUnitPlatePart 			_messageUnitPlatePart;
		
		
		private 		string 							_prefabPath;
		private 		string 							_soundId;
		private 		string 							_fetchSoundId;
		private 		float							_rangeSqr;
		
		protected void Init(ThrowableWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
		{
			owner		=			unit;
			silenced	=			weaponRef.silenced;
			Id			= 			weaponRef.id;
			Range		= 			weaponRef.range;
			_damage		=			new DamageDescription(weaponRef.damage_value, weaponRef.human_multiplier, weaponRef.turrets_multiplier, weaponRef.explosives_multiplier, weaponRef.damage_value, weaponRef.is_stun, false);
			// Keeping the squared range lets IsReachable compare squared distances without a
			// square root.
			_rangeSqr	= 			weaponRef.range * weaponRef.range;
			
			_messageUnitPlatePart = GameMessenger.Get<MessageUnitPlatePart>();
			
			_prefabPath = weaponRef.prefab_path;
			_soundId = weaponRef.sound_id;
			_throwSoundId = weaponRef.throw_sound_id;
			_fetchSoundId = weaponRef.fetch_sound_id;
			
			_throwableSounds = sounds;
		}
		
		public void Prepare(System.Action onComplete, bool fromAmmoWeapon)
		{
			var unit = owner as PlayerUnit;
			// The throwable is only instantiated when throwingBehaviour runs this callback.
			System.Action afterHolster = () => {
				unit.throwingBehaviour.PreThrow(PrepareThrowableObject());
			};
			
			if (fromAmmoWeapon)
				unit.throwingBehaviour.Prepare(onComplete, afterHolster, this);
			else
				unit.throwingBehaviour.Switch(onComplete, afterHolster, this);
			
			_throwableSounds.Play (_fetchSoundId, transform.position);
		}
		
		public void Hide(System.Action onComplete)
		{
			(owner as PlayerUnit).throwingBehaviour.Hide(onComplete);
		}

		public bool CanBeAttacked(Unit unit)
		{
			// The && short-circuits, so the range and camera checks run only for accepted unit
			// types.
			return IsAcceptableUnitType(unit) && IsReachable(unit);
		}

		protected virtual bool IsAcceptableUnitType(DestructibleActor actor)
		{
			return true;
		}

		protected virtual List<DestructibleActor> GetAffectedActors(ThrowableObject throwable)
		{
			// Subclasses that keep the base OnReachDestination must return a list here, because
			// that method iterates the result.
			return null;
		}

		public virtual void SendMessageUnitPlatePart (bool visible, Unit unit)
		{
		}
		
		public virtual ThrowableObject PrepareThrowableObject()
		{
			ThrowableObject obj = CreateThrowable();
			obj.ReachedDestinationEvent += OnReachDestination;
			
			return obj;
		}
		
		public virtual void Throw(Vector3 direction, DestructibleActor target, System.Action onComplete)
		{
			(owner as PlayerUnit).throwingBehaviour.Throw(direction, target, onComplete);
			_throwableSounds.Play (_throwSoundId, transform.position);
		}
		
		protected virtual void OnReachDestination(ThrowableObject throwable)
		{
			// Unsubscribing first means each throwable triggers this handler at most once.
			throwable.ReachedDestinationEvent -= OnReachDestination;
			
			List<DestructibleActor> affectedActors = GetAffectedActors(throwable);
			
			foreach (DestructibleActor actor in affectedActors)
			{
				actor.destructible.ReceiveDamage(this, _damage, actor.destructible);
			}

			GameMessenger.Get<MessageThrowableReachedDestination>().Send(throwable.transform.position, this);
			_throwableSounds.Play (_soundId, throwable.transform.position);
		}
		
		protected ExplosiveActor[] GetAffectedExplosive (IEnumerable<GameObject> objects)
		{
			// Maps each object to its Hitable, keeps those with a destructible, looks up an
			// ExplosiveActor on the destructible's transform and keeps the matches. For example,
			// three objects (one without a Hitable, one whose destructible is not explosive and
			// one explosive) yield an array of one, and empty input gives an empty array.
			return System.Linq.Enumerable.ToArray(
				System.Linq.Enumerable.Where(
					System.Linq.Enumerable.Select(
						System.Linq.Enumerable.Where(
							System.Linq.Enumerable.Select(objects, 
								(obj) => {
									return obj.transform.GetComponent(typeof(Hitable)) as Hitable;
								}), 
							(actor) => {
								return actor != null && actor.destructible != null;
							}), 
						(actor) => {
							return actor.destructible.transform.GetComponent(typeof(ExplosiveActor)) as ExplosiveActor;
						}),
					(actor) => {
						return actor != null;
					}
					));
		}
		
		private ThrowableObject CreateThrowable()
		{
			return ThrowableObject.Create(_prefabPath);
		}
		
		private bool IsReachable(Unit unit)
		{
			Unit owner = this.owner as Unit;

			// With a range of 10, _rangeSqr is 100: a unit 12 away (144) is out of reach, while
			// one exactly 10 away is in reach.
			if ((owner.transform.position - unit.transform.position).sqrMagnitude > _rangeSqr) return false;
			
			// A unit in range is still rejected when the player camera reports it as behind an
			// obstacle.
			if (GameplayController.PlayerController.PlayerCameraController.IsBehindObstacle(unit)) return false;
			
			return true;
		}
	}
}
