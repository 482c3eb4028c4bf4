/*
 * Weapon categories; Unknown is value 0 and the default, and none comes last.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public enum WeaponType
    {
        Unknown,
        Assault,
        Sniper,
        Energy,
        Heavy,
        LawRocketLauncher,
        Distance,
        Transpolar,
        DoubleBarrier,
        none
    }
}
