/*
 * Drives an actor's firing and reloading on each update tick, measured in game time. Init finds
 * the weapon and looking behaviours through the actor's interfaces; Update then finishes a reload
 * once the weapon's reload time has elapsed, or fires along the look direction whenever shooting
 * is requested and the shot interval has passed. Nothing happens while the actor's weapon is not
 * an ammo weapon.
 */
using System;
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	public class CharacterShootingBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour, IShootingBehaviour
	{
		private IWeaponBehaviour _weaponBehaviour;
		private ILookingBehaviour _lookingBehaviour;
		private bool _isShooting;
		private float _nextShotTime;
		private float _reloadFinishTime;

		public event Action reloadedEvent;
		public event Action<bool, Zenmetor.Actor.Actor> shootingStateChangedEvent;

		public bool isReloading { get; private set; }

		/// <summary>
		/// True when not reloading and the shot interval since the last shot has run out.
		/// </summary>
		public bool isReadyToShot
		{
			get { return !isReloading && Time.time >= _nextShotTime; }
		}

		public bool isShooting
		{
			get { return _isShooting; }
			// Raises the change event only on an actual change, passing the new state and the
			// actor.
			set
			{
				if (_isShooting == value)
				{
					return;
				}
				_isShooting = value;
				shootingStateChangedEvent.InvokeEvent(value, actor);
			}
		}

		private IAmmoWeapon ammoWeapon
		{
			get { return _weaponBehaviour != null ? _weaponBehaviour.weapon as IAmmoWeapon : null; }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			_weaponBehaviour = actor is IActorWeapon ? (actor as IActorWeapon).weaponBehaviour : null;
			_lookingBehaviour = actor is IActorLooking ? (actor as IActorLooking).lookingBehaviour : null;
			AddToUpdateQue();
		}

		public override void Cleanup()
		{
			_isShooting = false;
			isReloading = false;
			_weaponBehaviour = null;
			_lookingBehaviour = null;
			base.Cleanup();
		}

		public void StartReloading()
		{
			var weapon = ammoWeapon;
			// Ignored without an ammo weapon or while a reload is already running. Example:
			// started at time 10 with a 2-second reload, it finishes on the first update at or
			// after 12.
			if (weapon == null || isReloading)
			{
				return;
			}
			weapon.StartReloading();
			isReloading = true;
			_reloadFinishTime = Time.time + weapon.reloadTime;
		}

		public void AbortReloading()
		{
			if (!isReloading)
			{
				return;
			}
			isReloading = false;
			var weapon = ammoWeapon;
			if (weapon != null)
			{
				weapon.AbortReloading();
			}
		}

		public override void Update()
		{
			var weapon = ammoWeapon;
			if (weapon == null)
			{
				return;
			}

			// No shots are made while reloading; the tick that finishes a reload also skips
			// firing.
			if (isReloading)
			{
				if (Time.time >= _reloadFinishTime)
				{
					isReloading = false;
					weapon.FinishReloading();
					reloadedEvent.InvokeEvent();
				}
				return;
			}

			if (_isShooting && Time.time >= _nextShotTime && weapon.CheckShotAbility())
			{
				// Falls back to the actor's forward when there is no looking behaviour.
				Vector3 direction = _lookingBehaviour != null ? _lookingBehaviour.lookDirection : actor.transform.forward;
				weapon.MakeShot(direction, 1f);
				_nextShotTime = Time.time + weapon.shotInterval;
			}
		}
	}
}
