/*
 * Display states of a tree node plate, from LOCKED, the default, to Owned.
 */
namespace Zenmetor.ContractKiller3
{
    public enum TreeNodePlateState
    {
        LOCKED,
        AVAILABLE,
        EARNED,
        Owned
    }
}
