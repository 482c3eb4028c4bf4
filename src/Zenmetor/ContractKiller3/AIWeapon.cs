/*
 * Base class for enemy-held weapons. It sets up an ammo-based weapon from AIWeaponProperties,
 * deals hit damage directly to an assigned target, and can be mounted on or dropped from a holder.
 * Init must run before any shot. It builds the damage description, finds the firing dummy, creates
 * the ammo provider and then calls the subclass hook InitChild. MakeShotToTarget and
 * MakeStraightShot both turn into a direction for MakeShot. MakeShot runs the base shot and then
 * damages TargetDestructible. MountTo and Drop switch the rigid body between kinematic with
 * colliders off and free physics with colliders on.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;


namespace Zenmetor.ContractKiller3
{
    public class AIWeapon : AmmoWeapon, ISelfMountingWeapon
    {
        /// <summary>
        /// Name of the child transform that Init searches for to find the firing position.
        /// </summary>
        private const string FIRING_DUMMY_NAME = "fire";

        #region weapon's settintgs
        /// <summary>
        /// MountTo, Drop and EnableColliders all use this. EnableColliders collects colliders from
        /// the body's children.
        /// </summary>
        public Rigidbody RigidBody;

        #endregion weapon's settings
        
        protected float projectileVelocity;

        public AIWeapon() 
        {
        }

        public void Init(AIWeaponProperties props)
        {
            bulletsInBurst = props.burstSize;
            shotInterval = props.shotInterval;
            reloadTime = props.reloadTime;
            dispersion = props.dispersion;
            projectileVelocity = props.projectileVelocity;

            silenced = false;
            _damage = new Zenmetor.Destructible.DamageDescription(props.damage, 1f, 0, 1f, props.damageInCover, false, false);
            _firingDummy = FindDummyInTransform(transform, FIRING_DUMMY_NAME);
            bulletsPerShot = props.pelletsPerShot;

            // Ammo starts full at ammoCapacity and is never infinite for AI weapons.
            _ammoProvider = new AmmoDurableProvider(props.ammoCapacity, false);

            playHitEffectProbability = props.playHitEffectProbability;

            // InitChild runs after the shared fields are set, so an override sees them already
            // filled in.
            InitChild(props);

            // Sound setup is skipped when the sound name is null or empty.
            if (!string.IsNullOrEmpty(props.shotSound))
            {
                InitSound(props.shotSound);
            }
        }

        protected virtual void InitChild(AIWeaponProperties props) { }

        /// <summary>
        /// Replaces only the base damage value; the multipliers keep the values built in Init.
        /// </summary>
        public void ModifyWeaponDamage(float newDamage)
        {
            _damage.damage = newDamage;
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
			base.MakeShot(dir, damageMultiplier);

            // With no target, the aim point is one direction-length ahead of the firing position.
            Vector3 targetPosition = TargetDestructible != null ? TargetDestructible.transform.position : firingPosition + dir;
            Zenmetor.Destructible.ProjectileDamageDescription damage = new Zenmetor.Destructible.ProjectileDamageDescription(_damage.damage * damageMultiplier,
                                                     _damage.human_multiplier,
                                                     _damage.turrets_multiplier, 
                                                     _damage.explosives_multiplier,
                                                     _damage.stun,
                                                     _damage.critical,
                                                     dir,
                                                     targetPosition,
                                                     impactForceFactor);
            // A multiplier at or below float epsilon still fires and reports the shot but applies
            // no damage. Damage also needs an assigned target.
            if ((damageMultiplier > Single.Epsilon) && (TargetDestructible != null))
            {
                TargetDestructible.ReceiveDamage(this, damage, null);
            }

            if (owner is Unit)
            {
                GameMessenger.Get<MessageEnemyShootToPlayer>().Send(owner as Unit);
            }
		}

        /// <summary>
        /// The direction is not normalized, so its length equals the distance to the target.
        /// </summary>
        public virtual void MakeShotToTarget(Vector3 target, float damageMultiplier)
        {
            MakeShot(target - firingPosition, damageMultiplier);
        }

        /// <summary>
        /// Fires along the weapon's own forward axis, with full damage by default.
        /// </summary>
        public void MakeStraightShot(float damageMultiplier = 1f)
        {
            MakeShot(transform.forward, damageMultiplier);
        }
        /// <summary>
        /// Set from outside. MakeShot damages only this object, and the rocket subclass damages it
        /// on impact.
        /// </summary>
        public Zenmetor.Destructible.Destructible TargetDestructible
        {
            get;
            set;
        }

        #region ISelfMountingWeapon implementation
        /// <summary>
        /// Any parent counts as mounted, not only one set through MountTo.
        /// </summary>
        public bool IsMounted
        {
            get { return transform.parent != null; }
        }

        public void MountTo(Transform mount)
        {
            if (mount == null)
            {
                throw new ArgumentNullException("mount");
            }

            // A kinematic body with colliders off keeps physics from pushing the weapon away from
            // the mount.
            RigidBody.isKinematic = true;
            EnableColliders(false);

            // The local transform is reset so the weapon sits at the mount's origin with its
            // orientation and unit scale.
            transform.parent = mount;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public void Drop()
        {
            // After unparenting, physics is turned back on and a random torque of magnitude 100
            // makes the dropped weapon tumble.
            transform.parent = null;
            RigidBody.isKinematic = false;
			RigidBody.AddTorque(100 * UnityEngine.Random.onUnitSphere);
            EnableColliders(true);
        }
        #endregion ISelfMountingWeapon implementation

        private void EnableColliders(bool enable) 
        {
			Collider[] colliders = RigidBody.GetComponentsInChildren<Collider>();
			foreach (var collider in colliders) { collider.enabled = enable; }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = new Color(1f, 0.5f, 0.1f);
            Gizmos.DrawRay(transform.position, transform.forward * 100);
        }

    }
}
