/*
 * Walks the unit to the node named by the first link of its current node, following a path from
 * the navigation system. On arrival it places the unit on that node and triggers PeaceNodeArrival.
 * A node with a null or empty link list triggers arrival at once and the unit does not move.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{

public class Peace_ToNextNode : BaseSubstate, IStateImplementation
{
    #region Constructors

    public Peace_ToNextNode(IAIControllable me)
        : base(me)
	{
	}

	#endregion

    #region IStateImplementation

	public void Activate()
    {
        // A missing or empty link list reports arrival immediately, so the state machine moves on
        // without a walk.
        if (null == me.placingBehaviour.CurrentNode.Links ||
            0 == me.placingBehaviour.CurrentNode.Links.Count)
        {
            me.messaging.TriggerEvent(PeaceNodeArrival.Instance);
            return;
        }

        // Only the first link is ever followed, even when the node has several.
        var nextNode = me.placingBehaviour.CurrentNode.Links[0].LinkedNode;

        var path = new[] { me.model.position, nextNode.transform.position };
        path = me.navigation.CalculatePath(path, true, 0.0f);
        me.model.RelocateToIdle(MotionPoses.Walk, path, Vector3.zero, IdlePoses.Standing, null,
		    model =>
		    {
		        // The unit is registered on the new node only once it has arrived there.
		        me.placingBehaviour.PlaceOnNode(nextNode);
		        me.messaging.TriggerEvent(PeaceNodeArrival.Instance);
            });
	}

	public void Deactivate()
	{
	}

	#endregion
}

}
