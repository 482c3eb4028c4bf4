/*
 * Marks an AI weapon as a handgun; it adds no members to AIWeapon.
 */
namespace Zenmetor.ContractKiller3
{
    public class AIHandgunWeapon : AIWeapon
    {
    }
}
