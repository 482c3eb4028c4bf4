/*
 * Event types for the alert stages: TookDamage carries the portion of health left, and the rest
 * are BaseEvent subclasses triggered through their shared Instance.
 */
namespace Zenmetor.ContractKiller3.StateMachine.Events {
  class TookDamage {
    public float hpPortionLeft = 0;
  }
  class SpottedEnemy : BaseEvent<SpottedEnemy> {};
  class HeardLoudSound : BaseEvent<HeardLoudSound> { };
  class SpottedCorpse : BaseEvent<SpottedCorpse> { };
  class AlertedByOthers : BaseEvent<AlertedByOthers> { };
  class AlertProcessed : BaseEvent<AlertProcessed> { };
}
