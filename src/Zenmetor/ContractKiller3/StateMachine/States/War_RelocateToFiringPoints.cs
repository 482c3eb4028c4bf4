/*
 * Runs the unit to a given firing node and reports its arrival. The unit is placed on the node
 * before it moves, and a navigation path is computed from its current position. On a cover node it
 * takes a random supported cover pose and triggers FirePointWithCoverReached with that pose. On an
 * open node it ends standing idle, facing the protagonist, and triggers FirePointOpenSpaceReached.
 * Deactivate returns the ticket handed in at construction.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
public class War_RelocateToFiringPoints : BaseSubstate, IStateImplementation
{
    #region Constructors

    public War_RelocateToFiringPoints(IAIControllable me, EnemyFiringNode toNode, ITicket ticket)
        : base(me)
	{
	    _destinationNode = toNode;
	    _ticket = ticket;
	}

	#endregion

    #region IStateImplementation

	public void Activate()
    {
        // Placement happens at activation, so the unit counts as being on the destination node
        // while it is still running there.
        me.placingBehaviour.PlaceOnNode(_destinationNode);

        var path = new[] { me.model.position, _destinationNode.transform.position };
        path = me.navigation.CalculatePath(path, true, 0.0f);

        if (_destinationNode.isCover)
        {
            var candidates = _destinationNode.CoverPosesSupported;

            var selectedCoveredPose = candidates[Random.Range(0, candidates.Length)];

            // At a cover node the unit ends facing along the node's forward direction.
            me.model.RelocateToCovered(MotionPoses.Run, path, _destinationNode.transform.forward, selectedCoveredPose, null,
    		        ctrl =>
    		        {
                        me.messaging.TriggerEvent(new FirePointWithCoverReached(selectedCoveredPose));
                    });
        }
        else
        {
            // Facing points from the node to the protagonist's look-at point. Y is zeroed so the
            // direction stays horizontal.
            var look = me.protagonistLookAtTargeter() - _destinationNode.transform.position;
            look.y = 0;

            me.model.RelocateToIdle(MotionPoses.Run, path,
                look, IdlePoses.Standing, null,
                ctrl =>
                {
                    me.messaging.TriggerEvent(new FirePointOpenSpaceReached());
                });
        }
	}

	public void Deactivate()
	{
		// The ticket can be null. It is returned whenever the state is left, whether or not the
		// unit arrived.
		if (_ticket != null)
		{
			_ticket.Return();
		}

		me.runner.StopAllCoroutines();
	}

	#endregion

    #region Private fields

    private EnemyFiringNode _destinationNode;
    private ITicket _ticket;

    #endregion
}

}
