/*
 * Marks an AI weapon as a shotgun; it adds no members to AIWeapon.
 */
namespace Zenmetor.ContractKiller3
{
    public class AIShotgunWeapon : AIWeapon
    {
    }
}
