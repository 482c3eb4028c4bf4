/*
 * Peace composite that alternates between processing the current node and moving to a linked node.
 * A processed node leads to the move substate when the node has links, and arrival at the next
 * node leads back to processing.
 */
using System;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  internal class PeaceState : BaseState {
    IStateHandle _processState;
    IStateHandle _moveState;

    public PeaceState(IAIControllable me) : base (me) {}

    public override IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator) {
      _processState = statesCreator(new Peace_ProcessNode(me));
      // _moveState must exist before the spawn check below, because SelectNextNode returns it.
      _moveState = statesCreator(new Peace_ToNextNode(me));
      if (me.placingBehaviour.CurrentNode != null) {
        var trg = me.placingBehaviour.CurrentNode.GetComponent<PeaceNodeProcessing>();
        // A node marked DoNotProcessAfterSpawn makes a freshly spawned unit start by moving on
        // instead of processing that node.
        if (trg != null && trg.DoNotProcessAfterSpawn) {
          var next_node_request_handle = SelectNextNode(null);
          // if platform has no  links - process it nonetheless
          return next_node_request_handle != null ? next_node_request_handle : _processState;
        }
      }
      return _processState;
    }

    public override System.Collections.Generic.IEnumerable<ITransition> ConstructTransitions() {
      yield return new Transition<PeaceNodeProcessed>(_processState, SelectNextNode);
      yield return new Transition<PeaceNodeArrival>(_moveState, _processState);
    }

    /// <summary>
    /// Returns null, not a handle, when the current node has no links.
    /// </summary>
    public IStateHandle SelectNextNode(object message) {
      return me.placingBehaviour.CurrentNode.Links != null && me.placingBehaviour.CurrentNode.Links.Count>0 ? _moveState : null;
    }
  }
}
