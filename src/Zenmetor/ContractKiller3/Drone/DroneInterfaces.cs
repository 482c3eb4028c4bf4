/*
 * Contracts for a drone: its visual states, a model driven by start calls that take completion
 * callbacks, a disposable sound model with its own Update, and the set of parts an AI controller
 * needs to steer it.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Drone
{
	public enum DroneModelStates
	{
		Sleep,
		Idle,
		Shooting,
		Firing,
		Death,
		Dead,
	}

	public interface IDroneModel
	{
		void StartSleep();
		void StartIdle();
		void StartDeath();
		void StartMove(Vector3 target, float speed, Action onArrived);
		void StartFiring(Action onFinished);
		void LockTarget(Zenmetor.Actor.Actor target);
	}

	public interface IDroneSoundModel : IDisposable
	{
		void Activate();
		void StartIdle();
		void StopIdle();
		void StartMove();
		void StopMove();
		void Shoot();
		void Die();
		void Update();
	}

	public interface IDroneAIControllable
	{
		IDroneModel model { get; }
		IDroneSoundModel soundModel { get; }
		IDroneWeapon weapon { get; }
		DroneRef droneRef { get; }
		RoomNodes nodes { get; }
		ICoroutineRunner runner { get; }
		INodePlacingBehaviour placingBehaviour { get; }
	}
}
