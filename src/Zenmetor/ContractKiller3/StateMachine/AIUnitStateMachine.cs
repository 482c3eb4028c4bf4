/*
 * Top-level behaviour machine for one AI unit. The constructor wraps six state objects (peace, low
 * alert, high alert, war, undefined situation and shut-up) in handles of a GenericStateMachine. It
 * then hands that machine the transition table, with peace as the initial state. Events passed to
 * TriggerEvent are matched against the table by event type and the current state. The war state
 * object is chosen once, at construction, from the unit's behaviour type. Start, Stop,
 * TriggerEvent and DebugInfo all pass straight to the inner machine.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine.States;

namespace Zenmetor.ContractKiller3.StateMachine {
  public class AIUnitStateMachine : IStateMachine, IStateMachineEventTriggerer, IDebugInfo {
    private GenericStateMachine _stateMachine;

    /// <summary>
    /// The handles are kept as fields because ConstructTransitions is an iterator and reads them
    /// only when the table is enumerated.
    /// </summary>
    private IStateHandle _peaceState;
    private IStateHandle _highAlertState;
    private IStateHandle _lowAlertState;
    private IStateHandle _warState;
    private IStateHandle _undefinedState;
    private IStateHandle _shutUpState;

    public AIUnitStateMachine(IAIControllable me) {
      _stateMachine = new GenericStateMachine();
      _peaceState = _stateMachine.CreateHandle(new PeaceState(me));
      _highAlertState = _stateMachine.CreateHandle(new HighAlertState(me));
      _lowAlertState = _stateMachine.CreateHandle(new LowAlertState(me));
      _shutUpState = _stateMachine.CreateHandle(new ShutUpState(me));
      // WarState is sort of a cubcontroller containing all the states that are specific
      // to a War situation showdown.
      if (me.settings.behaviour_type == AIBehaviourRef.BehaviourType.juggernaut) {
        // Juggernaut units get WarStateJG and every other behaviour type gets WarState, so the
        // transition table never needs to know which one is in use.
        _warState = _stateMachine.CreateHandle(new WarStateJG(me));
      } else {
        _warState = _stateMachine.CreateHandle(new WarState(me));
      }
      _undefinedState = _stateMachine.CreateHandle(new War_UndefinedSituation(me));
      // Init receives the iterator before it is enumerated, and all six handle fields are already
      // assigned above, so none of them is read as null.
      _stateMachine.Init(_peaceState, ConstructTransitions());
    }

    private IEnumerable<ITransition> ConstructTransitions() {
      // Transition PeaceState -> AlertState (spotservs player)
      yield return new Transition<TookDamage>(_peaceState, _highAlertState);
      yield return new Transition<SpottedEnemy>(_peaceState, _highAlertState);
      // A newly spawned unit goes straight to war only when the event asks for it; otherwise the
      // selector returns null instead of a handle.
      yield return new Transition<JustBorn>(
        _peaceState,
        (evt) => { return evt.warStateRequested ? _warState : null; }
      );
      // FinalSequenceStared leads to the shut-up state from peace, from both alert levels and from
      // war; no entry in this table leaves the shut-up state or the undefined state.
      yield return new Transition<FinalSequenceStared> (_peaceState, _shutUpState);

      yield return new Transition<HeardLoudSound>(_peaceState, _lowAlertState);
      yield return new Transition<SpottedCorpse>(_peaceState, _lowAlertState);
      yield return new Transition<AlertedByOthers>(_peaceState, _lowAlertState);
      yield return new Transition<TookDamage>(_lowAlertState, _highAlertState);

      yield return new Transition<AlertProcessed>(_lowAlertState, _warState);
      yield return new Transition<FinalSequenceStared>(_lowAlertState, _shutUpState);

      yield return new Transition<AlertProcessed>(_highAlertState, _warState);
      yield return new Transition<FinalSequenceStared>(_highAlertState, _shutUpState);

      yield return new Transition<FinalSequenceStared>(_warState, _shutUpState);

      // Every state except shut-up can fall into the undefined state, for example when WarStateJG
      // finds no path nodes.
      yield return new Transition<UndefinedSituationEncountered>(_peaceState, _undefinedState);
      yield return new Transition<UndefinedSituationEncountered>(_highAlertState, _undefinedState);
      yield return new Transition<UndefinedSituationEncountered>(_lowAlertState, _undefinedState);
      yield return new Transition<UndefinedSituationEncountered>(_warState, _undefinedState);
    }

    public void Start() {
      _stateMachine.Start();
    }

    public void Stop() {
      _stateMachine.Stop();
    }

    public void TriggerEvent(object triggeredEvent) {
      _stateMachine.TriggerEvent(triggeredEvent);
    }

    public string DebugInfo {
      get { return _stateMachine.DebugInfo; }
    }
  }
}
