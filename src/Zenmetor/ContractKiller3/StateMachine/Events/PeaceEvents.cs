/*
 * Events used inside PeaceState: a node has finished processing, or the unit has arrived at the
 * next node.
 */
namespace Zenmetor.ContractKiller3.StateMachine.Events {
  class PeaceNodeProcessed : BaseEvent<PeaceNodeProcessed> { };
  class PeaceNodeArrival : BaseEvent<PeaceNodeArrival> { };
}
