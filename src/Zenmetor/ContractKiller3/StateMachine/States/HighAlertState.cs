/*
 * High-alert composite: it starts in Alert_Intro and picks a variant when
 * ReadyToSelectAlertVariant arrives.
 */
using System;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  internal class HighAlertState : BaseState {
    IStateHandle _introState;
    IStateHandle _variant1State;
    IStateHandle _variant2State;
    IStateHandle _variantNoProcessing;

    public HighAlertState(IAIControllable me) : base (me) {}

    public override IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator) {
      _introState = statesCreator(new Alert_Intro(me));
      _variantNoProcessing = statesCreator(new Alert_NoProcessing(me));

      _variant1State = statesCreator(new AlertLow_Reaction(me));
      _variant2State = statesCreator(new AlertHigh_Var1(me));

      return _introState;
    }

    public override System.Collections.Generic.IEnumerable<ITransition> ConstructTransitions() {
      yield return new Transition<ReadyToSelectAlertVariant>(_introState, SelectAlertVariant);
    }

    /// <summary>
    /// Without permission to shoot, the no-processing variant is chosen. Otherwise a uniform draw
    /// below 0.7 picks AlertLow_Reaction (about 70%) and the rest pick AlertHigh_Var1. Only the
    /// intro has an outgoing transition, so a variant runs until the top-level machine leaves this
    /// state.
    /// </summary>
    private IStateHandle SelectAlertVariant(object message) {
      if (!me.settings.allow_shooting_when_alerted) { return _variantNoProcessing; }
      return UnityEngine.Random.Range(0f, 1f) < 0.7f ? _variant1State : _variant2State;
    }
  }
}
