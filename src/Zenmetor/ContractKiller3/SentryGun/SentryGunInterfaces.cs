/*
 * Sentry gun contracts: the state names, a visual model driven by state-start calls with callbacks
 * for shots and rotation, and a disposable sound model with a settable position.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	public enum SentryGunModelStates
	{
		Sleep,
		Idle,
		Shoot,
		Death,
		Dead,
	}

	public interface ISentryGunModel
	{
		void StartSleep();
		void StartIdle();
		void StartShoot(float shotInterval, Action onShot);
		void StartDeath();
		void Rotate(Vector3 targetPosition, float duration, Action onBeginRotation, Action onTargeted);
	}

	public interface ISentryGunSoundModel : IDisposable
	{
		Vector3 Position { get; set; }
		void Activate();
		void SpinUp();
		void SpinDown();
		void StartTurning();
		void EndTurning();
		void StartSteadySpin();
		void StopSteadySpin();
		void Die();
	}
}
