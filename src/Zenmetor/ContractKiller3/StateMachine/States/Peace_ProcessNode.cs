/*
 * Drives an AI unit while it stands on a peace node. Activate looks for a PeaceNodeProcessing
 * component on the current node. If that component says DoNothing, Activate triggers
 * PeaceNodeProcessed at once. Otherwise the model goes to a standing idle pose, and the idle model
 * it hands back starts a looping coroutine. Each cycle pauses, may play a random idle animation or
 * switch pose, stays until a random time on the node has passed, then triggers PeaceNodeProcessed.
 * Deactivate clears the instructions and stops the runner's coroutines.
 */
using System.Collections;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{

public class Peace_ProcessNode : BaseSubstate, IStateImplementation
{
    #region Constructors

    public Peace_ProcessNode(IAIControllable me)
        : base(me)
	{
	}

	#endregion

    #region IStateImplementation

	public void Activate()
	{
	    // Cleared on every activation so instructions read from a node visited earlier never carry
	    // over.
	    _processingInstructions = null;

		// as far as we can't assign newly placed nodes to executors synchronously, we have to lazy
		// getting node processing instructions
	    if (me.placingBehaviour.CurrentNode != null)
	    {
	        _processingInstructions = me.placingBehaviour.CurrentNode.GetComponent<PeaceNodeProcessing>();
	    }
        // With DoNothing set, the pose change and the coroutine are both skipped, so the state
        // only signals completion.
        if (_processingInstructions != null && _processingInstructions.DoNothing)
        {
            // punching OUT OF the state!
            me.messaging.TriggerEvent(PeaceNodeProcessed.Instance);
            return;
        }
		// The coroutine starts only after the model reports it is ready in the standing pose, and
		// it drives actions through that idle model.
		me.model.ToIdle(IdlePoses.Standing, readyModel => me.runner.StartCoroutine(ProcessingCoroutine(readyModel)));
	}

	public void Deactivate()
	{
	    _processingInstructions = null;

		// StopAllCoroutines stops every coroutine on the shared runner, not only the one started
		// by this state.
		me.runner.StopAllCoroutines();
	}

	#endregion

    #region Private routines

    private IEnumerator ProcessingCoroutine(IHumanoidIdleModel idleModel)
    {
        while (true)
        {
            // Taken before the first pause so that the pause and any action count toward the time
            // spent on the node.
            var startTimeStamp = Time.time;

            var actionFinished = false;
            var waitPeriod = Random.Range(me.settings.peace_min_pause_before_action, me.settings.peace_max_pause_before_action);
            yield return new WaitForSeconds(waitPeriod);

            // try simple action
            ITicket actionTicket = null;
            var actionProbability = Random.Range(0.0f, 1.0f);
            if (actionProbability < me.settings.peace_default_random_animation_probability)
            {
                // GetTicket can return null when no idle-animation ticket is free; then no action
                // plays and the pose-switch branch below runs instead.
                actionTicket = me.ticketSystem.randomIdleAnimationTickets.GetTicket();
                if (actionTicket != null)
                {
                    var actionDesc = new SimpleIdleActionDesc(actionTicket.number);

                    idleModel.DoAction(actionDesc, () => actionFinished = true);
                    // The ticket goes back as soon as the action has been started, before the
                    // action has finished.
                    actionTicket.Return();

                    while (actionFinished == false)
                    {
                        yield return null;
                    }
                }
            }

            IdlePoses pose = IdlePoses.Standing;

            if (actionTicket == null)
            {
                // use default pose switching implementation
                var poseProbability = Random.Range(0.0f, 1.0f);
                if (poseProbability < me.settings.peace_default_switch_pose_probability)
                {
                    // The integer Random.Range excludes its upper bound, so the cast receives 0, 1
                    // or 2.
                    pose = (IdlePoses) Random.Range(0, 3);
                }
            }

            me.model.ToIdle(pose, null);

            var timePassed = Time.time - startTimeStamp;
            // Time already spent is subtracted from the drawn time on the node. For example, a 2 s
            // pause plus a 3 s action gives timePassed 5; a drawn 8 leaves 3 s more, while a drawn
            // 4 gives -1 and no wait.
            waitPeriod = Random.Range(me.settings.peace_min_time_on_node, me.settings.peace_max_time_on_node) - timePassed;
            if (waitPeriod > float.Epsilon)
            {
                yield return new WaitForSeconds(waitPeriod);
            }

            // After signalling, the coroutine yields one frame and starts another cycle unless
            // Deactivate has stopped it.
            me.messaging.TriggerEvent(PeaceNodeProcessed.Instance);

            yield return null;
        }
    }

    #endregion

    #region Private fields

    /// <summary>
    /// Read from the current node on activation; it stays null when there is no node or no such
    /// component.
    /// </summary>
    private PeaceNodeProcessing _processingInstructions;

    #endregion

}

}
