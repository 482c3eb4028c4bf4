/*
 * Events for choosing an alert variant, for entering the undefined state and for starting the
 * final sequence.
 */
namespace Zenmetor.ContractKiller3.StateMachine.Events {
  class ReadyToSelectAlertVariant : BaseEvent<ReadyToSelectAlertVariant> { }
  class UndefinedSituationEncountered : BaseEvent<UndefinedSituationEncountered> { };
  class FinalSequenceStared : BaseEvent<FinalSequenceStared> { };
}
