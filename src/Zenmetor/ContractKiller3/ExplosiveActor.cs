/*
 * Makes a destructible actor explode once when it is destroyed. Destruct records whether a
 * player's bullet did it, and Explode sends explosion messages and, unless the objective is
 * ObjectiveDestroyObject, calls MakeExplosion. MakeExplosion shows the cached visual effect, a
 * physical effect and a sound, capped by a static count of recent explosions. It then damages each
 * destructible inside the radius through ExplosiveWeapon and may destroy this GameObject.
 * InitFromRef replaces the default damage and radius with data values, and Activate must run first
 * to create the hidden visual effect copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ExplosiveActor : DestructibleActor, IActorWithName
    {
        /// <summary>
        /// Shared by all instances; counts explosions whose effects played in the last 3 seconds,
        /// and is reset to 0 whenever any instance wakes.
        /// </summary>
        private static int _explosionsCount = 0;

        /// <summary>
        /// Weapon handed to destructibles hit by the blast; it reports the protagonist as owner,
        /// has no transform and ignores setters.
        /// </summary>
        public class ExplosiveWeapon : IWeapon
        {
            public Transform transform {get { return null; } set{}}

            public object owner { get { return GameplayController.PlayerController.Protagonist; } set { } }

            [Obsolete("Will be replaced by the one in the DamageDescription.")]
            public float impactForceFactor
            {
                get { return 1.0f; }
            }
        }

        public VisualEffect VisualEffect;
        public AutoDestroyObject PhysicalEffect;
        public bool DeleteAfterExlosion = true;
        public string Type;
        public LayerMask LayerMask;
        public int Frontline;
        public Transform AimPoint;
        public List<UnitNodesSet> Sets;
        public ActorExplosionController ExplosionController;

        public bool Exploded { get { return _exploded; } }
        public int Price { get; private set; }

        public bool killedWithPlayerBullet { get; private set; }

        bool _exploded = false;
        float _affectedRadius;
        DamageDescription _damage;
        string _nameLid;
        private GameObject _cachedExplosion;

        protected override void Awake()
        {
            base.Awake();
            _explosionsCount = 0;
            _exploded = false;
            // Defaults of 100 damage with multipliers of 1 and a radius of 5 apply until
            // InitFromRef overwrites them.
            _damage = new DamageDescription(100,1,1,1);
            _affectedRadius = 5;
        }
        
        protected void Start()
        {
            // Paired with the removal in OnDestroy.
            destructible.receiveDamageEvent += OnDamage;
        }

        protected void OnDestroy()
        {
            destructible.receiveDamageEvent -= OnDamage;
        }

        public void InitFromRef(ExplosiveObjectRef reference)
        {
            Assertion.Check( reference != null );
            _affectedRadius = reference.radius;
            _damage = new DamageDescription( reference.damage_value,
                                             reference.human_multiplier,
                                             reference.turrets_multiplier,
                                             reference.explosives_multiplier, reference.damage_value, reference.is_stun );
            _nameLid = reference.lid;
            Type = reference.type;
            Price = reference.price;
            destructible.maxHP = reference.health;
        }

        public override void Activate()
        {
            // Cars get their own activation before the explosion copy is prepared.
            if (destructible is DestructibleCar)
            {
                (destructible as DestructibleCar).Activate();
            }

            if (this.VisualEffect != null)
            {
                // The effect copy is created here at this position and kept inactive until the
                // blast.
                _cachedExplosion = Instantiate(this.VisualEffect.gameObject) as GameObject;
                _cachedExplosion.SetActive(false);
                _cachedExplosion.transform.position = transform.position;
            }
        }

        public void MakeExplosion()
        {
            // With a cap of 3, a fourth simultaneous blast skips the effects, the sound and the
            // counter, but still deals damage and may delete this object below.
            if (_explosionsCount < Env.qualitySettings.Quality.currentQuality.simultaneousExplosionsCount)
            {
                _explosionsCount++;

                ShowVisualEffect();
                CreatePhysicalEffect();

                if (ExplosionController != null)
                {
                    ExplosionController.Explode();
                }

                var soundId = GameplaySoundManager.Sound.Explosion;
                // Barrels and the three car types get their own sounds; any other Type keeps the
                // generic explosion sound.
                switch (Type)
                {
                    case "Barrel":   soundId = GameplaySoundManager.Sound.BarrelExplosion; break;
                    case "Minivan":
                    case "Pickup":
                    case "Sedan":    soundId = GameplaySoundManager.Sound.CarExplosion; break;
                }
                GameMessenger.Get<GameplaySoundMessage>().Send( soundId, transform.position);
                
                // Frees the slot 3 seconds later.
                DelayedCall.ExecuteAfterSeconds(() => _explosionsCount--, 3);

            }

            var objects = GetAffectedObjects();
            var destructibles = GetAffectedDestructibles(objects);
            
            // Every destructible in range is damaged once, including other explosives.
            foreach (var destr in destructibles)
            {
                 if(destr != null)ActivateOn( destr );
            }

            if ( DeleteAfterExlosion )
                Destroy( gameObject );
        }

        public override void Destruct( IWeapon weapon, DamageDescription damage, Hitable hitable )
        {
            // True only for a PlayerWeapon that is neither a LawRocketLauncher nor Energy; an
            // ExplosiveWeapon from another blast gives false.
            killedWithPlayerBullet = weapon is PlayerWeapon &&
                                     (weapon as PlayerWeapon).type != WeaponType.LawRocketLauncher &&
                                     !( ( weapon as PlayerWeapon ).type == WeaponType.Energy );
            base.Destruct( weapon, damage, hitable );
            // Explode ignores repeat calls, so only the first destruction explodes.
            Explode();
        }

        public override Vector3 aimPoint
        {
            get {
                return (AimPoint == null) ? base.aimPoint : AimPoint.position;
            }
        }

        void OnDamage(Destructible.Destructible destr, IWeapon weapon , DamageDescription damageDesc, Hitable hitable)
        {
            // Same rule as in Destruct, refreshed on every hit before the health change is
            // announced.
            killedWithPlayerBullet = weapon is PlayerWeapon &&
                                     (weapon as PlayerWeapon).type != WeaponType.LawRocketLauncher &&
                                     !( ( weapon as PlayerWeapon ).type == WeaponType.Energy );
            GameMessenger.Get<MessageUnitHealthChanged>().Send(this);
        }

        public string NameLid
        {
            get { return _nameLid; }
        }

        void Explode()
        {
            // Guards against a second explosion.
            if (_exploded) return;
            _exploded = true;

            GameMessenger.Get<MessageExplosionOccured>().Send();
            GameMessenger.Get<MessageTargetExplosionOccured>().Send( this );

            // During an ObjectiveDestroyObject objective only the messages are sent: no effects,
            // no damage and no self-destruction.
            if (GameplayController.ObjectiveController.Objective is ObjectiveDestroyObject == false )
            {
                MakeExplosion();
            }
        }

        /// <summary>
        /// Maps each object to its Hitable, then to the ExplosiveActor on that Hitable's
        /// destructible, dropping objects that lack either.
        /// </summary>
        ExplosiveActor[] GetAffectedExplosive( IEnumerable<GameObject> objects )
        {
            return (from obj in objects
                    select obj.transform.GetComponent<Hitable>()
                    into actor
                    where actor != null
                    select actor.destructible.transform.GetComponent<ExplosiveActor>()
                    into actor
                    where actor != null
                    select actor).ToArray();
        }

        Destructible.Destructible[] GetAffectedDestructibles( IEnumerable<GameObject> objects )
        {
            // Distinct keeps a destructible with several colliders in range from being damaged
            // more than once.
            return (from obj in objects
                    select obj.transform.GetComponent<Hitable>()
                    into hitable
                    where hitable != null
                    select hitable.destructible).Distinct().ToArray();
        }

        GameObject[] GetAffectedObjects()
        {
            var objectsColliders = Physics.OverlapSphere(transform.position, _affectedRadius,LayerMask);
            return (from col in objectsColliders
                select col.gameObject).ToArray();
        }

        void ActivateOn (Destructible.Destructible destr)
        {
            // Copies the configured damage into an ExplosiveDamageDescription that carries this
            // explosion's position.
            var damage = new ExplosiveDamageDescription(_damage.damage, _damage.human_multiplier, _damage.turrets_multiplier, _damage.explosives_multiplier, _damage.stun, transform.position);
            destr.ReceiveDamage(new ExplosiveWeapon(), damage, destr);
        }
        
        void ShowVisualEffect()
        {
            if (this.VisualEffect == null)
            {
                return;
            }

            // Relies on Activate having created the cached copy.
            _cachedExplosion.SetActive(true);
        }

        void CreatePhysicalEffect()
        {
            if (PhysicalEffect == null)
                return;

            // Skipped when the current quality asks for simplified explosions.
            if (Env.qualitySettings.Quality.currentQuality.simplifiedExplosions) return;

            var go = Instantiate(PhysicalEffect.gameObject) as GameObject;
            go.transform.position = this.transform.position;
        }
    }
}
