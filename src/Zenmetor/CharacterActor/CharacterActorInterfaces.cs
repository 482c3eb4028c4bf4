/*
 * Character-specific capability interfaces. Two of them redeclare a base property with new, so a
 * character returns its concrete behaviour type while the base property stays part of the
 * contract.
 */
using System;

namespace Zenmetor.CharacterActor
{
	public interface IAnimatorIK
	{
		event Action<int> animatorIKEvent;
	}

	public interface ICharacterAnimation
	{
		AnimationBehaviour animationBehaviour { get; }
	}

	public interface ICharacterCrouching
	{
		CrouchingBehaviour crouchingBehaviour { get; }
	}

	public interface ICharacterMotion : Zenmetor.Actor.IActorMotion
	{
		new CharacterMotionBehaviour motionBehaviour { get; }
	}

	public interface ICharacterWeapon : Zenmetor.Actor.IActorWeapon
	{
		new CharacterWeaponBehaviour weaponBehaviour { get; }
	}
}
