/*
 * The warStateRequested flag on JustBorn decides whether a spawned unit goes from peace straight
 * to war.
 */
namespace Zenmetor.ContractKiller3.StateMachine.Events {
  class JustBorn { 
    public bool warStateRequested = false;
  }
  class SniperReadyToShoot : BaseEvent<SniperReadyToShoot> {};
}
