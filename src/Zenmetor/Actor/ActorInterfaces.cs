/*
 * Interfaces that describe what an actor can do, with one behaviour object for each capability:
 * looking, motion, shooting and weapon holding. The file also adds an ammo-based weapon contract,
 * path calculation and the team enum. The capability interfaces expose their behaviours only as
 * read-only properties.
 */
using System;
using UnityEngine;

namespace Zenmetor.Actor
{
	public interface IActorLooking
	{
		ILookingBehaviour lookingBehaviour { get; }
	}

	public interface IActorMotion
	{
		IMotionBehaviour motionBehaviour { get; }
		IRootMotion rootMotion { get; }
	}

	public interface IActorShooting
	{
		IShootingBehaviour shootingBehaviour { get; }
	}

	public interface IActorWeapon
	{
		IWeaponBehaviour weaponBehaviour { get; }
	}

	public interface IAmmoWeapon : Zenmetor.Destructible.IWeapon
	{
		float shotInterval { get; }
		float reloadTime { get; }
		float dispersion { get; }
		void MakeShot(Vector3 dir, float damageMultiplier);
		bool CheckShotAbility();
		/// <summary>
		/// Reloading is split into three separate calls: start, abort and finish.
		/// </summary>
		void StartReloading();
		void AbortReloading();
		void FinishReloading();
		Zenmetor.ContractKiller3.IAmmoProvider ammoProvider { get; }
	}

	public interface ILookingBehaviour
	{
		Vector3 lookDirection { get; }
		Quaternion lookOrientation { get; set; }
		void RequireLooking();
		void UnrequireLooking();
	}

	public interface IMotionBehaviour
	{
		float moveSpeed { get; set; }
	}

	public interface INavigation
	{
		/// <summary>
		/// Both overloads turn a list of corner points into a path; the second takes fine-tuning
		/// and a custom arc width in place of the nav mesh switch.
		/// </summary>
		Vector3[] CalculatePath(Vector3[] cornerPoints, bool useNavMesh);
		Vector3[] CalculatePath(Vector3[] cornerPoints, bool useFineTuning, float customArcWidth);
	}

	public interface IShootingBehaviour
	{
		event Action reloadedEvent;
		event Action<bool, Actor> shootingStateChangedEvent;
		bool isShooting { get; set; }
		bool isReloading { get; }
		void StartReloading();
	}

	public interface IWeaponBehaviour
	{
		event Action<Zenmetor.Destructible.IWeapon, Zenmetor.Destructible.IWeapon> weaponChangedEvent;
		Zenmetor.Destructible.IWeapon weapon { get; set; }
	}

	public enum Team
	{
		/// <summary>
		/// Unknown is 0, so an unset Team field reads as Unknown.
		/// </summary>
		Unknown = 0,
		Player = 1,
		Enemy = 2,
	}
}
