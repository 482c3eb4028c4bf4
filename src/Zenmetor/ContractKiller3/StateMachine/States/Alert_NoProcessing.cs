/*
 * Substate that shouts the alert and immediately reports AlertProcessed, which the top-level table
 * maps from either alert state to war.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  public class Alert_NoProcessing : BaseSubstate, IStateImplementation {
    public Alert_NoProcessing(IAIControllable me) : base (me) {}
    public void Activate() { 
      GameMessenger.Get<MessageAllertingShout>().Send();
      me.messaging.TriggerEvent(BaseEvent<AlertProcessed>.Instance);
    }
    public void Deactivate() { }
  }
}
