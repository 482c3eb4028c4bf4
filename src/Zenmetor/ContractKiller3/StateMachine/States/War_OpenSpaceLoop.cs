/*
 * Holds a unit in a requested shooting pose on an open, non-cover node. The coroutine waits for
 * the shooting model, turns its root toward the protagonist look-at target and reloads if the
 * weapon is empty. After a random delay it triggers ReadyForWarAction once every repeat period
 * until Deactivate stops the runner's coroutines.
 */
using System.Collections;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{

public class War_OpenSpaceLoop : BaseSubstate, IStateImplementation
{
    #region Constructors

    public War_OpenSpaceLoop(IAIControllable me, ShootingPoses requestedPose)
        : base(me)
    {
	    _requestedPose = requestedPose;
    }

	#endregion

    #region IStateImplementation

	public void Activate()
    {
        // The assertion rejects use of this state on a cover node.
        Assertion.Check(false == me.placingBehaviour.CurrentNode.isCover, "trying hard to execute open space loop in cover node");

		me.runner.StartCoroutine(ProcessingCoroutine());
	}

	public void Deactivate()
	{
		me.runner.StopAllCoroutines();
	}

	#endregion

    #region Private routines

    private IEnumerator ProcessingCoroutine()
    {
        IHumanoidShootingModel shootingModel = null;
        var readyEvt = new ReadyForWarAction();
        var startTimeStamp = Time.time;

        me.model.ToShooting(_requestedPose, me.protagonistTargeter, readyModel => { shootingModel = readyModel; });

		while (null == shootingModel)
		{
			yield return null;
		}

        // In the open, the body root turns toward the protagonist's look-at point while the pose
        // aims at the protagonist targeter.
        shootingModel.rootRotationTargeter = me.protagonistLookAtTargeter;

        // When ammo remains, reloaded starts true and the wait loop below is skipped.
        var reloaded = me.weapon.ammo > 0;
        if (false == reloaded)
        {
            shootingModel.DoReload(me.settings.reload_time, () => { me.weapon.FinishReloading();  reloaded = true; });
        }

        while (false == reloaded)
        {
            yield return null;
        }

 		// This reuses the covered-state delay range. Unlike the hiding loop, the delay is counted
 		// after the pose change and any reload, not from the start time.
 		var waitingTime = Random.Range(me.settings.covered_state_min_delay_before_action_attempts,
            me.settings.covered_state_max_delay_before_action_attempts);

        yield return new WaitForSeconds(waitingTime);

	    while (true)
		{
            // Measured from activation, so the pose change, any reload and the delay are all
            // included.
            readyEvt.inactivityTime = Time.time - startTimeStamp;
            me.messaging.TriggerEvent(readyEvt);

		    yield return null;

            waitingTime = me.settings.repeat_rate_for_action_attempts;
		    yield return new WaitForSeconds(waitingTime);
		}
	}

	#endregion

    #region Private fields

    /// <summary>
    /// Fixed at construction and passed to ToShooting when the coroutine starts.
    /// </summary>
    private ShootingPoses _requestedPose;

    #endregion

}

}
