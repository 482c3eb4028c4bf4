/*
 * A destructible that sends each hit through an optional armor before the base damage handling.
 * The armor, if one was applied, can rewrite the damage description.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class ArmoredDestructible : Destructible.Destructible
    {
        private IArmor _armor;

        public void ApplyArmor(IArmor armor)
        {
            _armor = armor;
        }

        public IArmor GetArmor()
        {
            return _armor;
        }

        public override DamageResult ReceiveDamage(Destructible.IWeapon weapon, Destructible.DamageDescription damage, Destructible.Hitable hitable)
        {
            // Returning here keeps ignored hits from wearing the armor down.
            if (ignoreDamage)
            {
                return DamageResult.Ignored;
            }

            Destructible.DamageDescription modifiedDamage = damage;
            // With no armor applied, the damage goes to the base class unchanged.
            if (_armor != null)
            {
                modifiedDamage = _armor.ModifyDamage(damage);
            }
            return base.ReceiveDamage(weapon, modifiedDamage, hitable);
        }
    }
}
