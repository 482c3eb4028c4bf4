/*
 * Mission outcomes, with the broad Any and LoseAny values beside the specific ones.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public enum MissionResultType
    {
        Any,
        Win,
        LoseAny,
        LoseForfeit,
        LoseDeath,
        LoseTime
    }
}
