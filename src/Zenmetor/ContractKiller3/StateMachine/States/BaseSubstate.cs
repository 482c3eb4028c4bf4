/*
 * Common base for leaf substates: it stores the controlled unit, ignores events by default and
 * reports its type name as debug info.
 */
namespace Zenmetor.ContractKiller3.StateMachine.States {
  public abstract class BaseSubstate : IDebugInfo {
    public BaseSubstate(IAIControllable me) {
      this.me = me;
    }

    protected IAIControllable me {get; private set;}
    public virtual void OnEvent(object triggeredEvent) {}
    public virtual string DebugInfo {
      get{ return GetType().Name; }
    }
  }
}
