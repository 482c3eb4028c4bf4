/*
 * Upgradable item kinds; ai is value 0 and so the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public enum UpgradableType
    {
        ai,
        sentry_gun,
        explosives
    }
}
