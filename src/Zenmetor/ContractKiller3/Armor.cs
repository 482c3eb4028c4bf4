/*
 * Armor that weakens hits while durability remains. Durability is the referenced maximum minus the
 * wear stored in the shared ArmorData. Each ModifyDamage call with durability above zero adds one
 * point of wear, whatever the hit's size. The same point also goes into a per-instance counter,
 * and the call reports analytics. Damage and cover damage are both scaled by (1 -
 * damage_reduction).
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Armor : IArmor
    {
        private ArmorData _data;
        private float _sufferedDamage;
        private float _maxDurability;
        private float _damageReduce;

        public Armor(ArmorData data)
        {
            if (data == null)
            {
                Assertion.Fail();
                return;
            }
            _data = data;

            ArmorRef armorRef = Env.play.reference.Get<ArmorRef>(_data.Id);
            // On either early return _maxDurability stays 0. If the data is present, durability is
            // then zero or negative, so ModifyDamage returns damage unchanged.
            if (armorRef == null)
            {
                Assertion.Fail("Cannot find armor reference for id = \"{0}\"", _data.Id);
                return;
            }

            _maxDurability = armorRef.durability;
            _damageReduce = armorRef.damage_reduction;
            _sufferedDamage = 0f;
        }

        public virtual DamageDescription ModifyDamage(DamageDescription damage)
        {
            // With durability 3 and no prior wear, the first three hits are reduced; the fourth
            // sees 0 and passes through at full strength.
            if (GetDurability() > 0)
            {
                _data.SufferedDamage += 1;
                // _data keeps wear across Armor instances sharing the same data, while
                // _sufferedDamage counts only hits taken through this instance; GetSufferedDamage
                // reports the latter.
                _sufferedDamage += 1;

                if (GetDurability() >= 0)
                {
                    Env.gameAnalytics.OnArmorDamaged();
                }

                // With reduction 0.3, damage 100 becomes 70. The clamp keeps the result within [0,
                // original], so a reduction above 1 gives 0 and a negative one cannot raise
                // damage.
                damage = new DamageDescription(
                    Mathf.Clamp(damage.damage * (1 - _damageReduce), 0f, damage.damage),
                    damage.human_multiplier,
                    damage.turrets_multiplier,
                    damage.explosives_multiplier,
                    Mathf.Clamp(damage.cover_damage * (1 - _damageReduce), 0f, damage.cover_damage),
                    damage.stun,
                    damage.critical
                    );
            }
            return damage;
        }

        public float GetMaxDurability()
        {
            return _maxDurability;
        }

        public float GetDurability()
        {
            return _maxDurability - _data.SufferedDamage;
        }

        public float GetSufferedDamage()
        {
            return _sufferedDamage;
        }

        public ArmorData GetArmor()
        {
            return _data;
        }
    }
}
