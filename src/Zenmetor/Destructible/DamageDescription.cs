/*
 * Describes one hit. It holds a base damage value, multipliers for humans, turrets and explosives,
 * cover damage, and stun and critical flags. The per-target damage is the base value times the
 * matching multiplier. The subclasses add hit-specific data: an explosion source position, a knife
 * strength and direction, or a projectile impact direction, position and physical strength. Every
 * constructor ends in one of two base constructors: one fixes cover_damage to 0, the other takes
 * it as an argument.
 */
using UnityEngine;

namespace Zenmetor.Destructible
{
	public class DamageDescription
    {
        public float damage { get; set; }
        public float human_multiplier { get; set; }
        public float turrets_multiplier { get; set; }    
        public float explosives_multiplier { get; set; }
        public bool stun { get; set; }
        public bool critical { get; set; }

        public float cover_damage { get; set; }

        /// <summary>
        /// Computed on each read, so later changes to damage or a multiplier show up at once; for
        /// example damage 20 and human_multiplier 1.5 give 30.
        /// </summary>
        public float human_damage
        {
            get { return damage * human_multiplier; }
        }

        public float turrets_damage
        {
            get { return damage * turrets_multiplier; }
        }

        public float explosives_damage
        {
            get { return damage * explosives_multiplier; }
        }

        /// <summary>
        /// Chains to the six-argument constructor, which leaves cover_damage at 0 and stun and
        /// critical false.
        /// </summary>
        public DamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt) : this(dmg, hum_mlt, tur_mlt, expl_mlt, false, false)
        {
        }

        /// <summary>
        /// Passing a cover damage value selects the seven-argument constructor, with stun and
        /// critical false.
        /// </summary>
        public DamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, float coverDamage) : this(dmg, hum_mlt, tur_mlt, expl_mlt, coverDamage, false, false)
        {
        }

        public DamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, float coverDamage, bool need_stun) : this(dmg, hum_mlt, tur_mlt, expl_mlt, coverDamage, need_stun, false)
        {
        }

        /// <summary>
        /// Takes no cover damage, so cover_damage is always 0 here.
        /// </summary>
        public DamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, bool need_stun, bool critical_)
        {
            damage = dmg;
            human_multiplier = hum_mlt;
            turrets_multiplier = tur_mlt;
            explosives_multiplier = expl_mlt;
            stun = need_stun;
            cover_damage = 0f;
            critical = critical_;
        }

        public DamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, float coverDamage, bool need_stun, bool critical_)
        {
            damage = dmg;
            human_multiplier = hum_mlt;
            turrets_multiplier = tur_mlt;
            explosives_multiplier = expl_mlt;
            stun = need_stun;
            cover_damage = coverDamage;
            critical = critical_;
        }
    }

    public class ExplosiveDamageDescription : DamageDescription
    {
        public Vector3 sourcePosition { get; private set; }
        public ExplosiveDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, bool needStun, Vector3 sourcePosition) : base(dmg, hum_mlt, tur_mlt, expl_mlt, needStun, false)
        {
            // The base constructor set cover_damage to 0; this overload replaces it with the full
            // damage, so dmg 50 also gives cover_damage 50.
            cover_damage = dmg;
            this.sourcePosition = sourcePosition;
        }
        /// <summary>
        /// Takes an explicit cover damage value and keeps it unchanged.
        /// </summary>
        public ExplosiveDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, float coverDamage, bool needStun, Vector3 sourcePosition) : base(dmg, hum_mlt, tur_mlt, expl_mlt, coverDamage, needStun, false)
        {
            this.sourcePosition = sourcePosition;
        }
    }

    public class KnifeDamageDescription : DamageDescription
    {
        public float strength { get; private set; }
        public Vector3 direction { get; private set; }

        /// <summary>
        /// Critical is always false and cover_damage is 0.
        /// </summary>
        public KnifeDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, bool needStun, float strength, Vector3 direction) : base(dmg, hum_mlt, tur_mlt, expl_mlt, needStun, false)
        {
            this.direction = direction;
            this.strength = strength;
        }
    }

    public class ProjectileDamageDescription : DamageDescription
    {
        public Vector3 ImpactDirection { get; private set; }
        public Vector3 ImpactPosition { get; private set; }
        public float PhysicalStrength { get; private set; }

        /// <summary>
        /// If strength is omitted, it defaults to 1.
        /// </summary>
        public ProjectileDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, float coverDamage, bool needStun, bool critical, Vector3 direction, Vector3 position, float strength = 1f) : base(dmg, hum_mlt, tur_mlt, expl_mlt, coverDamage, needStun, critical)
        {
            ImpactDirection = direction;
            ImpactPosition = position;
            PhysicalStrength = strength;
        }

        /// <summary>
        /// Without a cover damage argument, cover_damage is 0, and strength must be given.
        /// </summary>
        public ProjectileDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, bool needStun, bool critical, Vector3 direction, Vector3 impactPosition, float strength) : base(dmg, hum_mlt, tur_mlt, expl_mlt, needStun, critical)
        {
            ImpactDirection = direction;
            ImpactPosition = impactPosition;
            PhysicalStrength = strength;
        }
    }
}
