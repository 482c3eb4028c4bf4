/*
 * High-alert variant: the unit runs one step toward the protagonist, turns to face it, takes an
 * open-space standing shooting pose and fires a burst of random length, then reports
 * AlertProcessed.
 */
using System;
using Zenmetor.ContractKiller3.AI.Humanoid;
using UnityEngine;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  public class AlertHigh_Var1 : BaseSubstate, IStateImplementation {
    public AlertHigh_Var1(IAIControllable me) : base (me) {}

    public void Activate() {
      // The offset is flattened to the ground plane and normalized, so the step is exactly
      // alert_one_step_closer_distance long whatever the height difference.
      UnityEngine.Vector3 displacement = me.protagonistTargeter() - me.model.position;
      displacement.y = 0;
      displacement.Normalize();
      UnityEngine.Vector3 dp = displacement * me.settings.alert_one_step_closer_distance;
      me.model.RelocateToIdle(
        MotionPoses.Run,
        new Vector3[] { me.model.position, me.model.position + dp},
        displacement,
        IdlePoses.Standing,
        a => {},
        OnRotated
      );
    }

    private void OnRotated(IHumanoidIdleModel model) {
       me.model.ToShooting(ShootingPoses.OpenSpaceStanding, me.protagonistTargeter, OnReadyToShoot);
    }

     private void OnReadyToShoot(IHumanoidShootingModel model) {
      // Integer Random.Range excludes its maximum, so min 2 and max 5 give 2 to 4 shots. Each
      // firing tick shoots once, and the tick after the last shot idles the model and reports
      // AlertProcessed.
      int shotsLeft = UnityEngine.Random.Range(me.settings.alert_burst_size_min, me.settings.alert_burst_size_max);
      model.StartFiring(me.weapon.shotInterval, () =>{
        if (shotsLeft <= 0) {
          model.StartIdle();
          me.messaging.TriggerEvent(BaseEvent<AlertProcessed>.Instance);
          return;
        }
        me.weapon.MakeStraightShot();
        shotsLeft--;
      });
    }

    public void Deactivate() { 
      me.runner.StopAllCoroutines();
    }
  }
}
