/*
 * Adds a LaserSight reference to an AI weapon; it adds no behavior.
 */
namespace Zenmetor.ContractKiller3
{
    public class AISniperRifleWeapon : AIWeapon
    {
        public LaserSight LaserSight;
    }
}
