/*
 * Leaf state that puts the unit into a standing idle on activation and does nothing on
 * deactivation.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  class ShutUpState : BaseSubstate, IStateImplementation{

    public ShutUpState(IAIControllable me) : base (me) {}

    public void Activate() {
      me.model.ToIdle(IdlePoses.Standing);
    }

    public void Deactivate() {
    }
  }
}
