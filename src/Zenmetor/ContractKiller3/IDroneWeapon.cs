/*
 * Provides the abstract drone weapon base over AmmoWeapon, requiring setup from a DroneRef and
 * shots aimed at a world point.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public abstract class IDroneWeapon : AmmoWeapon
	{
		public abstract void Init( DroneRef DroneRef );
		public abstract void MakeShotToTarget( UnityEngine.Vector3 target, float damageMultiplier );
    }
}
