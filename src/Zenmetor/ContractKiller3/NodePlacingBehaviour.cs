/*
 * Tracks the node an actor occupies and snaps the actor's transform onto it. Placing sets current
 * and target to the same node, and Cleanup clears both.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  public class NodePlacingBehaviour : Actor.Actor.UpdatableBehaviour, INodePlacingBehaviour
  {
    protected UnitNode _currentNode;
    protected UnitNode _targetNode;

    public UnitNode CurrentNode
    {
      get { return _currentNode; }
    }

    public UnitNode TargetNode
    {
      get { return _targetNode; }
    }

    public virtual void PlaceOnNode(UnitNode node)
    {
      // Node must not be null, because its transform is read next.
      _currentNode = _targetNode = node;

      actor.transform.position = _currentNode.transform.position;
      actor.transform.rotation = _currentNode.transform.rotation;
    }

    public override void Init(Actor.Actor actor)
    {
      base.Init(actor);
    }

    public override void Cleanup()
    {
      _currentNode = null;
      _targetNode = null;
      
      base.Cleanup();

    }
  }
}
