/*
 * Mission objective kinds: killing targets, in a given order or manner, destroying objects or
 * planting bombs.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public enum ObjectiveType
    {
        KillAll,
        KillBoss,
        KillBossOnly,
        KillMinionsThenBoss,
        KillBossThenMinions,
        KillBossWithHeadshot,
        DestroyObject,
        PlantBomb
    }
}
