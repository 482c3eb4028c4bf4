/*
 * Builds the state flow of a rocket sentry on a GenericStateMachine and passes Start, Stop and
 * TriggerEvent on to it. After sleep, Alerted starts a one-second initial aim, and
 * TargetingComplete starts firing. After that the gun loops: the firing state raises
 * NeedsRetargeting to turn again, and turning returns to firing on TargetingComplete. Killed leads
 * to death from any state except death and the final sequence, and FinalSequenceState leads to the
 * final sequence from any state except sleep, death and the final sequence itself. One
 * targetGetter serves both turning and shooting.
 */
using System;
using Zenmetor.ContractKiller3.StateMachine;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.SentryGun
{
    public class SentryGunStateMachine_RocketType: IStateMachine, IStateMachineEventTriggerer, IDebugInfo
    {
	    private GenericStateMachine _stateMachine;

	    private IStateHandle _sleepState;
	    private IStateHandle _initialAimingState;
	    private IStateHandle _turningState;
	    private IStateHandle _firingState;
	    private IStateHandle _deathState;
	    private IStateHandle _finalSequenceState;
	    
	    public SentryGunStateMachine_RocketType(ISentryGunModel model, 
		    ISentryGunSoundModel soundModel,
		    Func<Vector3> targetGetter,
		    SentryGunRef sgRef,
		    SentryGunWeapon_Base weapon,
		    ICoroutineRunner runner)
	    {
		    _stateMachine = new GenericStateMachine();
		    
		    _sleepState = _stateMachine.CreateHandle(new SleepState(model, soundModel));
		    // The two turning states differ only in duration: the first aim takes 1 second, and
		    // each re-aim takes sgRef.rotation_time. With a rotation_time of 2, every retarget
		    // after the first shot takes 2 seconds.
		    _initialAimingState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, targetGetter, 1f));
		    _turningState = _stateMachine.CreateHandle(new TurningState(model, soundModel, _stateMachine, targetGetter, sgRef.rotation_time));
		    _firingState = _stateMachine.CreateHandle(new RocketShotState(model, soundModel, _stateMachine, runner, targetGetter, weapon, sgRef));
		    _deathState = _stateMachine.CreateHandle(new DeathState(model, soundModel));
		    _finalSequenceState = _stateMachine.CreateHandle(new ShutupState(model));
		    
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
		    
		    yield return new Transition<SentryGunEvents.TargetingComplete>(_initialAimingState, _firingState);
		    yield return new Transition<SentryGunEvents.Killed>(_initialAimingState, _deathState);
		    yield return new Transition<SentryGunEvents.FinalSequenceState>(_initialAimingState, _finalSequenceState);
		    
		    yield return new Transition<SentryGunEvents.TargetingComplete>(_turningState, _firingState);
			// LostTarget while turning maps back to the same turning state.
			yield return new Transition<SentryGunEvents.LostTarget>(_turningState, _turningState);
		    yield return new Transition<SentryGunEvents.Killed>(_turningState, _deathState);
		    yield return new Transition<SentryGunEvents.FinalSequenceState>(_turningState, _finalSequenceState);
		    
		    // Together with the TargetingComplete transition from turning, this closes the fire,
		    // re-aim, fire loop.
		    yield return new Transition<SentryGunEvents.NeedsRetargeting>(_firingState, _turningState);
		    yield return new Transition<SentryGunEvents.Killed>(_firingState, _deathState);
		    yield return new Transition<SentryGunEvents.FinalSequenceState>(_firingState, _finalSequenceState);
	    }

        public string DebugInfo { get { return "none";} }
    }
}
