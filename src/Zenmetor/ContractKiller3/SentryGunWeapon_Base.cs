/*
 * Abstract ammo weapon that is set up from a sentry gun reference and fires forward or at a point.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public abstract class SentryGunWeapon_Base : AmmoWeapon {
		public abstract void Init(SentryGunRef sentryGunRef);

		public abstract void MakeForwardShot(float damageMultiplier);

		public abstract void MakeShotToTarget(Vector3 target, float damageMultiplier);
	}

}
