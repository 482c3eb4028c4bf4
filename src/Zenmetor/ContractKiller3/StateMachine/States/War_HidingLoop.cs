/*
 * Keeps a unit in a cover pose at a cover node and then repeatedly reports that it is ready for a
 * war action. The coroutine waits for the model to reach the cover pose. On a later arrival it
 * also pauses briefly. It then does at most one of three things: a schizophrenia weapon switch, a
 * reload when ammo is empty, or an idle animation for a left grip. Once a randomly drawn delay
 * since the start has passed, it triggers ReadyForWarAction every repeat_rate_for_action_attempts
 * seconds until Deactivate stops the runner's coroutines.
 */
using System.Collections;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{

public class War_HidingLoop : BaseSubstate, IStateImplementation
{
    #region Constructors

    public War_HidingLoop(IAIControllable me, bool firstArrival)
        : base(me)
	{
	    // Stored for the coroutine, which skips the short pause and the schizophrenia switch on a
	    // first arrival.
	    _firstArrival = firstArrival;

        // On a non-cover node the constructor logs an error and falls back to Crouch instead of
        // reading the node's cover poses.
        if (false == me.placingBehaviour.CurrentNode.isCover)
        {
            Logger.Error("trying hard to execute covering loop in non-cover node");
            _selectedPose = CoveredPoses.Crouch;
            return;
        }

	    var candidates = (me.placingBehaviour.CurrentNode as EnemyFiringNode).CoverPosesSupported;
        // The integer Random.Range excludes its upper bound, so any index of the supported-pose
        // array can be drawn.
        _selectedPose = candidates[Random.Range(0, candidates.Length)];
	}

    // preserving backwards compatability
    public War_HidingLoop(IAIControllable me, CoveredPoses requestedPose, bool firstArrival)
        : base(me)
    {
        // This overload takes the caller's pose as given and does not check whether the current
        // node is a cover node.
        _selectedPose = requestedPose;
        _firstArrival = firstArrival;
    }

	#endregion

    #region IStateImplementation

	public void Activate()
	{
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
        IHumanoidCoveredModel coveredModel = null;
        var readyEvt = new ReadyForWarAction();

        var startTimeStamp = Time.time;
        me.model.ToCovered(_selectedPose, readyModel => { coveredModel = readyModel; });

        // Drawn once and used twice: to scale the pause on re-arrival and as the total time before
        // the first ready event.
        var waitingTime = Random.Range(me.settings.covered_state_min_delay_before_action_attempts,
            me.settings.covered_state_max_delay_before_action_attempts);

        while (null == coveredModel)
        {
            yield return null;
        }

        if (false == _firstArrival)
        {
            // A re-arrival adds a pause of up to 30% of the waiting time. For example, waitingTime
            // 4 gives a pause between 0 and 1.2 s.
            yield return new WaitForSeconds(Random.Range(0f, waitingTime * 0.3f));
        }

        // Only one branch runs. The schizophrenia switch takes priority over reloading, and
        // reloading takes priority over the left-grip idle animation.
        if (false == _firstArrival && me.isSchizophreniaAvailable)
        {
            var sczSwitched = false;
            coveredModel.DoSwitchWeapon(() => me.TrySwitchingSchizophrenia(), () => sczSwitched = true);

            while (false == sczSwitched)
            {
                yield return null;
            }
        }
        else if (me.weapon.ammo <= 0)
        {
            var reloaded = false;
            if (false == reloaded)
            {
                // The callback refills the weapon through FinishReloading before it releases the
                // wait below.
                coveredModel.DoReload(() => { me.weapon.FinishReloading();  reloaded = true; });
            }
            while (false == reloaded)
            {
                yield return null;
            }
        }
        else if (me.settings.weapon_grip == AIWeaponGrip.Left)
        {
            var idlePlayed = false;
            coveredModel.DoIdleAnim(() => idlePlayed = true);

            while (false == idlePlayed)
            {
                yield return null;
            }
        }

        // The elapsed time counts from before the cover transition, so the transition and the
        // first action already count toward waitingTime. Polling every 0.3 s can overshoot by up
        // to that amount.
        while (Time.time - startTimeStamp < waitingTime)
        {
            yield return new WaitForSeconds(0.3f);
        }

        while (true)
        {
            // inactivityTime is the total number of seconds since the coroutine started, and the
            // same event object is reused for every trigger.
            readyEvt.inactivityTime = Time.time - startTimeStamp;
            me.messaging.TriggerEvent(readyEvt);

            yield return null;

            waitingTime = me.settings.repeat_rate_for_action_attempts;
            yield return new WaitForSeconds(waitingTime);
        }

    }

    #endregion

    #region Private data

    /// <summary>
    /// Drawn from the node's supported cover poses, or taken from the caller, and used once for
    /// ToCovered.
    /// </summary>
    private CoveredPoses _selectedPose;
    private bool _firstArrival;

    #endregion
}

}
