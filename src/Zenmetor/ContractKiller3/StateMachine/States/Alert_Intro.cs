/*
 * Opening substate of both alert states: it waits two frames, announces the alert for this unit,
 * then triggers ReadyToSelectAlertVariant, which the parent states map to a variant.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  public class Alert_Intro : BaseSubstate, IStateImplementation {
    public Alert_Intro(IAIControllable me) : base (me) {}

    public void Activate() {
      me.runner.StartCoroutine(WaitCoroutine());
    }

    #region Quick fix for issue of posing unit blocking delegate
    private System.Collections.IEnumerator WaitCoroutine() {
      yield return null;
      yield return null;
      // The as-cast sends null when the controllable is not a Unit.
      GameMessenger.Get<MessageUnitAlertStateActivated>().Send(me as Unit);
      me.messaging.TriggerEvent(BaseEvent<ReadyToSelectAlertVariant>.Instance);
    }
    public void Deactivate() { 
      me.runner.StopAllCoroutines();
    }
    #endregion
  }
}
