/*
 * Destructible that takes no damage from stun hits and takes explosives_damage from any other hit.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class ExplosiveDestructible : Destructible.Destructible
    {
        protected override float GetActualDamage( DamageDescription damage )
        {
            return damage.stun ? 0.0f : damage.explosives_damage;
        }
    }
}
