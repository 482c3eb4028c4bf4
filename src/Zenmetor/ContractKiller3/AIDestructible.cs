/*
 * Damage rules for AI units. GetActualDamage counts the human-damage value and makes stun hits
 * deal nothing. A hit on the assigned HeadHitable from a PlayerWeapon first scales the damage by
 * that weapon's headshot multiplier, and then the base class applies it.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AIDestructible : Destructible.Destructible
    {
        public Destructible.Hitable HeadHitable;

        protected override float GetActualDamage(Destructible.DamageDescription damage)
        {
            return damage.stun ? 0 : damage.human_damage;
        }

        public override DamageResult ReceiveDamage(Destructible.IWeapon weapon, Destructible.DamageDescription damage, Destructible.Hitable hitable)
        {
            float headShotMultiplyer = 1f;
            if (HeadHitable != null && HeadHitable == hitable)
            {
                PlayerWeapon playerWeapon = weapon as PlayerWeapon;
                if (playerWeapon != null)
                {
                    headShotMultiplyer = (weapon as PlayerWeapon).headshot_damage_multiplier;
                }
            }

            // The multiplier stays 1 when the hit is not on the head, no head is assigned, or the
            // weapon is not a PlayerWeapon.
            damage.damage *= headShotMultiplyer;

            return base.ReceiveDamage(weapon, damage, hitable);
        }
    }
}
