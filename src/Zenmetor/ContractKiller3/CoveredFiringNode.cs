/*
 * An EnemyFiringNode subtype that adds nothing of its own to its base.
 */
namespace Zenmetor.ContractKiller3
{
    public class CoveredFiringNode : EnemyFiringNode
    {
    }
}
