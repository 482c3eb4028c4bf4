/*
 * Declares a node whose occupied flag can be both read and set.
 */
namespace Zenmetor.ContractKiller3
{
    public interface IOccupiedNode
    {
        bool IsOccupied { get; set; }
    }
}
