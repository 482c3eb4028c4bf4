/*
 * Declares the pose and grip vocabularies and the contracts of a humanoid AI model. IHumanoidModel
 * moves the body between idle, covered, shooting and motion modes, and the callbacks of its To and
 * Relocate methods receive the narrower interface for the mode reached. Idle actions are described
 * by IIdleActionDesc values, and IHumanoidAction is the pollable unit that AtomicAction
 * implements.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public enum IdlePoses
	{
		None,
		Standing,
		AlertedForward,
		AlertedBackward,
	}

	public enum CoveredPoses
	{
		Default,
		Crouch,
	}

	public enum MotionPoses
	{
		Walk,
		Run,
	}

	public enum ShootingPoses
	{
		OpenSpaceStanding,
		OpenSpaceCrouch,
		OpenSpaceStandup,
		CoverCrouchInPlace,
		CoverCrouchStepOutLeft,
		CoverCrouchStepOutRight,
	}

	public enum WeaponGrip
	{
		AssaultRifle,
		Pistol,
		Minigun,
	}

	public static class AIWeaponGrip
	{
		/// <summary>
		/// A constant alias of Pistol: Left and WeaponGrip.Pistol compare equal and share switch
		/// cases.
		/// </summary>
		public const WeaponGrip Left = WeaponGrip.Pistol;
	}

	public interface IHumanoidModel
	{
		Vector3 position { get; }
		Vector3 direction { get; }
		void Init(Vector3 position, Vector3 direction, WeaponGrip grip, bool hipShooting);
		void ReInit(WeaponGrip grip, bool hipShooting);
		void Hit();
		/// <summary>
		/// onReady is optional only here; the other transitions take it without a default.
		/// </summary>
		void ToIdle(IdlePoses pose, Action<IHumanoidIdleModel> onReady = null);
		void ToCovered(CoveredPoses pose, Action<IHumanoidCoveredModel> onReady);
		void ToShooting(ShootingPoses pose, Func<Vector3> targeter, Action<IHumanoidShootingModel> onReady);
		/// <summary>
		/// Takes two callbacks: one when motion starts, given the motion-shooting model, and one on
		/// arrival, given the plain shooting model.
		/// </summary>
		void ToMotionShooting(Vector3[] trajectory, Func<Vector3> targeter, Action<IHumanoidMotionShootingModel> onMotionStarted, Action<IHumanoidShootingModel> onArrival);
		void RelocateToIdle(MotionPoses motionPose, Vector3[] trajectory, Vector3 newDirection, IdlePoses idlePose, Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidIdleModel> onReady);
		void RelocateToCovered(MotionPoses motionPose, Vector3[] trajectory, Vector3 newDirection, CoveredPoses coveredPose, Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidCoveredModel> onReady);
	}

	public interface IHumanoidIdleModel
	{
		void EnableLookAt(Func<Vector3> targeter);
		void DisableLookAt();
		void DoAction(IIdleActionDesc actionDesc, Action onComplete);
		void DoAlertWaving(Action onComplete);
	}

	public interface IHumanoidCoveredModel
	{
		void DoIdleAnim(Action onComplete);
		void DoReload(Action onComplete);
		void DoSwitchWeapon(Action onSwitch, Action onComplete);
	}

	public interface IHumanoidMotionModel
	{
	}

	public interface IHumanoidShootingModel
	{
		Func<Vector3> rootRotationTargeter { set; }
		void StartIdle();
		void StartFiring(float shotInterval, Action onShot = null);
		void DoReload(float duration, Action onComplete);
	}

	public interface IHumanoidMotionShootingModel
	{
		void StartIdle();
		void StartFiring(float shotInterval, Action onShot = null);
	}

	public interface IHumanoidAction
	{
		void Tick();
		/// <summary>
		/// Tick is meant to be polled repeatedly; in AtomicAction, Abort ends the action without
		/// reporting completion.
		/// </summary>
		void Abort();
	}

	public interface IIdleActionDesc
	{
	}

	public class SimpleIdleActionDesc : IIdleActionDesc
	{
		/// <summary>
		/// Carries only the integer id; EmptyIdleActionDesc carries nothing.
		/// </summary>
		public SimpleIdleActionDesc(int idleActionId)
		{
			IdleActionId = idleActionId;
		}

		public int IdleActionId { get; private set; }
	}

	public class EmptyIdleActionDesc : IIdleActionDesc
	{
	}
}
