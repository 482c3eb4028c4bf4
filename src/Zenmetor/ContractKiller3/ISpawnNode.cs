/*
 * Declares a node that exposes a read-only IsSpawn flag.
 */
namespace Zenmetor.ContractKiller3
{
    public interface ISpawnNode
    {
        bool IsSpawn { get; }
    }
}
