/*
 * Ways a mission objective can end, from forfeit or death to the various win conditions; None,
 * value 0, is the default.
 */
namespace Zenmetor.ContractKiller3
{
    public enum ObjectiveResult
    {
        None,
        Forfeit,
        CheatWin,
        BossKilled,
        BombExploded,
        PlayerDied,
        TimerExpired,
        AllEnemiesKilled,
        LastNodeReached,
        AllBombsPlanted,
        AllObjectsDestroyed,
        ObjectsDestroyedWithTotalPrice,
        WrongTargetKilled,
        WrongWayKilled
    }
}
