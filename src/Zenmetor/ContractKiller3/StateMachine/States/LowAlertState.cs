/*
 * Low-alert composite: Alert_Intro runs first, then either the reaction substate or the
 * no-processing substate.
 */
using System;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  internal class LowAlertState : BaseState {
    IStateHandle _introState;
    IStateHandle _noprocessingState;
    IStateHandle _reactionState;

    public LowAlertState(IAIControllable me) : base (me) {}

    public override IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator) {
      _introState = statesCreator(new Alert_Intro(me));
      _noprocessingState = statesCreator(new Alert_NoProcessing(me));
      _reactionState = statesCreator(new AlertLow_Reaction(me));
      return _introState;
    }

    /// <summary>
    /// Only the intro leads anywhere inside this state; the chosen substate ends the alert by
    /// triggering AlertProcessed.
    /// </summary>
    public override System.Collections.Generic.IEnumerable<ITransition> ConstructTransitions() {
      yield return new Transition<ReadyToSelectAlertVariant>(_introState, SelectAlertVariant);
    }

    /// <summary>
    /// With shooting allowed, low_alert_reaction_probabiility is the chance of reacting: at 0.25
    /// about one activation in four runs AlertLow_Reaction, and the rest only shout and report.
    /// </summary>
    private IStateHandle SelectAlertVariant(object message) {
      if (!me.settings.allow_shooting_when_alerted) { return _noprocessingState; }
      bool atack = UnityEngine.Random.Range(0f, 1f) < me.settings.low_alert_reaction_probabiility;
      return atack ? _reactionState : _noprocessingState;
    }
  }
}
