/*
 * Marks an AI weapon as an assault rifle; it adds no members to AIWeapon.
 */
namespace Zenmetor.ContractKiller3
{
    public class AIAssaultRifleWeapon : AIWeapon
    {
    }
}
