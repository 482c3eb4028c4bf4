/*
 * Builds the state flow of a minigun sentry on a GenericStateMachine and passes Start, Stop and
 * TriggerEvent on to it. The machine starts in sleep. Alerted starts a one-second initial aim, and
 * TargetingComplete moves on to the active minigun state. Killed leads to death from sleep, aiming
 * or active, and FinalSequenceState leads to the final state from aiming or active. Death and the
 * final state have no outgoing transitions, so they end the flow. The aiming and active states are
 * given the inner machine so they can raise these events themselves.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SentryGun
{
    public class SentryGunStateMachine_MinigunType: IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
	    private GenericStateMachine _stateMachine;

	    private IStateHandle _sleepState;
	    private IStateHandle _initialAimingState;
	    private IStateHandle _activeState;
	    private IStateHandle _deathState;
	    private IStateHandle _finalSequenceState;
	    
	    public SentryGunStateMachine_MinigunType(
		    ISentryGunModel model,
		    ISentryGunSoundModel soundModel,
		    Func<Vector3> rotationTargeter,
		    Func<Vector3> shootingTargeter,
		    SentryGunRef sgRef,
		    SentryGunWeapon_Base weapon,
		    ICoroutineRunner runner)
	    {
		    _stateMachine = new GenericStateMachine();
		    
		    _sleepState = _stateMachine.CreateHandle(new SleepState(model, soundModel));
		    // The initial aim turns for a fixed 1 second toward rotationTargeter; the active state
		    // gets both targeters, turning with one and shooting with the other.
		    _initialAimingState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, rotationTargeter, 1f));
		    _activeState = _stateMachine.CreateHandle(new ActiveMinigunState(model, soundModel, _stateMachine, weapon, rotationTargeter, shootingTargeter, sgRef, runner));
		    _deathState = _stateMachine.CreateHandle(new DeathState(model, soundModel));
		    _finalSequenceState = _stateMachine.CreateHandle(new ShutupState(model));
		    
		    // ConstructTransitions is an iterator, so the handles it uses are read when the
		    // sequence is enumerated, after all five have been assigned above.
		    _stateMachine.Init(_sleepState, ConstructTransitions());
	    }

	    public void Start()
	    {
		    _stateMachine.Start();
	    }

	    public void Stop()
	    {
		    _stateMachine.Stop();
	    }
	    
	    public void TriggerEvent(object triggeredEvent)
	    {
		    _stateMachine.TriggerEvent(triggeredEvent);
	    }

	    private IEnumerable<ITransition> ConstructTransitions()
	    {
		    yield return new Transition<SentryGunEvents.Alerted>(_sleepState, _initialAimingState);
		    yield return new Transition<SentryGunEvents.Killed>(_sleepState, _deathState);
		    
		    yield return new Transition<SentryGunEvents.TargetingComplete>(_initialAimingState, _activeState);
		    yield return new Transition<SentryGunEvents.Killed>(_initialAimingState, _deathState);
		    yield return new Transition<SentryGunEvents.FinalSequenceState>(_initialAimingState, _finalSequenceState);
		    
		    yield return new Transition<SentryGunEvents.Killed>(_activeState, _deathState);
		    yield return new Transition<SentryGunEvents.FinalSequenceState>(_activeState, _finalSequenceState);
	    }

        /// <summary>
        /// Always returns the same fixed text.
        /// </summary>
        public string DebugInfo { get { return "none";} }
    }
}
