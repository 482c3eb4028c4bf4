/*
 * Holds per-weapon tuning data that AIWeapon.Init and AIRpgWeapon.InitChild copy into a weapon. Of
 * the shown code, only the rocket weapon reads the last four fields.
 */
namespace Zenmetor.ContractKiller3
{
    public class AIWeaponProperties
    {
        public float damage;
        public float damageInCover;

        public float shotInterval;
        public float dispersion;
        public int   burstSize;
        public float reloadTime;

        public int   ammoCapacity;

        public string shotSound;
        public int    pelletsPerShot;

        public float projectileVelocity;
        public float playHitEffectProbability;

        public float fullDamageRadius;
        public float reducedDamageRadius;
        public float reducedDamage;
        public float rocketFlightTime;
    }
}
