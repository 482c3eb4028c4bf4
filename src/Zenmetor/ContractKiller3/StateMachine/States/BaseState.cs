/*
 * Composite state that holds its own GenericStateMachine of substates. The constructor asks the
 * subclass for the substate handles, the initial handle and the transitions. Activation then
 * starts the inner machine, deactivation stops it, and events are forwarded to it.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  public abstract class BaseState : IStateImplementation, IDebugInfo {
    // Inner state machine.
    private GenericStateMachine _innerStateMachine;
    protected IAIControllable me {get; private set;}

    public abstract IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation,IStateHandle> statesCreator);
    public abstract IEnumerable<ITransition> ConstructTransitions();

    public BaseState(IAIControllable me) {
      this.me = me;
      _innerStateMachine = new GenericStateMachine();
      // These abstract calls run inside the base constructor, before any subclass constructor
      // body, so subclasses assign their handle fields inside ConstructStatesAndReturnInitial
      // instead.
      var initial_state = ConstructStatesAndReturnInitial(_innerStateMachine.CreateHandle);
      _innerStateMachine.Init(initial_state, ConstructTransitions());
    }

    public void Activate() {
      Logger.Info("Activating " + this.GetType().ToString());
      _innerStateMachine.Start();
    }

    public void Deactivate() {
      Logger.Info("Deactivating " + this.GetType().ToString());
      _innerStateMachine.Stop();
    }

    public virtual void OnEvent(object triggeredEvent) {
      _innerStateMachine.TriggerEvent(triggeredEvent);
    }

    public string DebugInfo {
      get { return string.Format("{0}\n{1}", GetType().Name, _innerStateMachine.DebugInfo); }
    }
  }
}
