/*
 * Node filter that accepts a UnitNode only when it is of type T or a type derived from it.
 */
namespace Zenmetor.ContractKiller3
{
    public class NodeTypeSpecification<T> : INodeSpecification where T : UnitNode
    {
        public bool IsSatisfied(UnitNode node)
        {
            return node is T;
        }
    }
}
