/*
 * Events for war behaviour. ReadyForWarAction carries an inactivity time, and
 * FirePointWithCoverReached carries the cover pose taken, which can be set only through its
 * constructor.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3.StateMachine.Events {
  class DamageReceived : BaseEvent<DamageReceived> { }
  class ReadyForWarAction {
    public float inactivityTime;
  }
  class ShootingSequenceFinished : BaseEvent<ShootingSequenceFinished> { }
  class WarStateIntroFinished : BaseEvent<WarStateIntroFinished> { }
  class FirePointWithCoverReached {
    public CoveredPoses coverPoseTaken {get; private set;}
    public FirePointWithCoverReached(CoveredPoses poseTaken) {
      coverPoseTaken = poseTaken;
    }
  }
  class FirePointOpenSpaceReached { }
}
