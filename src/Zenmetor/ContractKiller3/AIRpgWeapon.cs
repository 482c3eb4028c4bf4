/*
 * Fires an AI rocket as a thrown projectile and deals area damage to the current target when the
 * rocket arrives. InitChild runs from AIWeapon.Init and reads the blast radii, the reduced damage
 * and the flight time from the properties. Both shot methods lead into MakeShotWithVelocity. That
 * method spawns the projectile, subscribes ProjectileCollided to its arrival event and announces
 * the launch. On arrival, ProjectileCollided picks full, reduced or no damage from the target's
 * distance to the blast point.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AIRpgWeapon : AIWeapon
    {
        private const string _projectilePrefab = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
        private const string _explosionSoundId = "exx_1";

        /// <summary>
        /// These defaults are replaced in InitChild. A target closer than this radius to the
        /// explosion takes the full _damage.
        /// </summary>
        private float _fullDamageRadius = 2.0f;
        private float _reducedDamageRadius = 4.0f;
        /// <summary>
        /// Used for targets between the full and reduced radii. It is built in InitChild from
        /// props.reducedDamage.
        /// </summary>
        private Zenmetor.Destructible.DamageDescription _reducedDamage;

        /// <summary>
        /// Lifetime passed to Throw. InitChild does not change it.
        /// </summary>
        private float _timeToLive = 10.0f;
        private float _flightTime = 1.0F;

        private Zenmetor.SoundManager.ISoundEffect _explosionEffect;
        private Zenmetor.SoundManager.ISoundEffectInstance _explosionSoundInstance;
       
        protected override void InitChild(AIWeaponProperties props)
        {
            _reducedDamage = new Zenmetor.Destructible.DamageDescription(props.reducedDamage, 1f, 0, 1f,
                                                                       0f, false, false);
            _fullDamageRadius = props.fullDamageRadius;
            _reducedDamageRadius = props.reducedDamageRadius;
            _flightTime = props.rocketFlightTime;
            _explosionEffect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(_explosionSoundId);
        }

        /// <summary>
        /// Picks a speed so the rocket covers the distance to the target in _flightTime seconds.
        /// For example, a target 20 units away with a flight time of 2 gives 10 units per second.
        /// damageMultiplier is not used, because damage is applied on impact.
        /// </summary>
        public override void MakeShotToTarget(UnityEngine.Vector3 target, float damageMultiplier)
        {
            UnityEngine.Vector3 direction = target - firingPosition;
            MakeShotWithVelocity(direction, direction.magnitude / _flightTime);
        }

        /// <summary>
        /// Uses the configured projectileVelocity instead of a speed timed to the target. It does
        /// not call the base AIWeapon.MakeShot, so no hit damage is applied at firing time.
        /// </summary>
        public override void MakeShot(UnityEngine.Vector3 dir, float damageMultiplier)
        {
            MakeShotWithVelocity(dir, projectileVelocity);
        }

        private void MakeShotWithVelocity(UnityEngine.Vector3 dir, float velocity)
        {
            OccureShot();

            if (CanPlayMuzzleEffect() && muzzleEffect != null)
            {
                muzzleEffect.Play(visualPosition, dir.normalized, 1f);
            }
            // Attaching to the firing dummy with zero offset and identity rotation, then detaching
            // at once, places the projectile at the muzzle pose before it is thrown.
            var throwable = ThrowableObject.Create(_projectilePrefab);
            // The handler is subscribed for each projectile, so each rocket triggers its own
            // explosion.
            throwable.ReachedDestinationEvent += ProjectileCollided;
            throwable.AttachTo(_firingDummy, Vector3.zero, Quaternion.identity);
            throwable.Detach();
            throwable.Throw(dir, null, velocity, _timeToLive);

            // The ray starts at the firing dummy and points along the shot direction.
            GameMessenger.Get<MessageMissileStartedFlight>().Send(throwable, new Ray(_firingDummy.position, dir));

            // Only owners that are a Unit send the message about shooting at the player.
            if (owner is Unit)
            {
                GameMessenger.Get<MessageEnemyShootToPlayer>().Send(owner as Unit);
            }
        }

        /// <summary>
        /// Damage is judged against the target's position, not against whatever the projectile
        /// reached. Squared distances are compared with squared radii, so no square root is needed.
        /// With radii 2 and 4, a target 3 units away gives 9: that is not under 4 but is under 16,
        /// so it takes reduced damage. At 5 units (25) it takes none.
        /// </summary>
        private void ProjectileCollided(ThrowableObject throwable)
        {
            UnityEngine.Vector3 position = throwable.transform.position;
            _explosionEffect.Play(position);

            // TargetDestructible is read at impact time, so if the target changes during the
            // flight, the new target is the one that is damaged.
            UnityEngine.Vector3 targetPosition = TargetDestructible.transform.position;

            float dist = (position - targetPosition).sqrMagnitude;
            if (dist < _fullDamageRadius * _fullDamageRadius)
            {
                TargetDestructible.ReceiveDamage(this, new Zenmetor.Destructible.ExplosiveDamageDescription(_damage.damage, 
                                                   _damage.human_multiplier, _damage.turrets_multiplier, _damage.explosives_multiplier, _damage.cover_damage, false, position), TargetDestructible);
            }
            else if (dist < _reducedDamageRadius * _reducedDamageRadius)
            {
                TargetDestructible.ReceiveDamage(this, new Zenmetor.Destructible.ExplosiveDamageDescription(_reducedDamage.damage,
                                                   _reducedDamage.human_multiplier, _reducedDamage.turrets_multiplier, _reducedDamage.explosives_multiplier, 
                                                   _reducedDamage.cover_damage, false, position), TargetDestructible);
            }
            // The finished-flight message is sent whether or not the target was in range.
            GameMessenger.Get<MessageMissileFinishedFlight>().Send(throwable);
        }
    }
}
