/*
 * Low-alert reaction. The unit idles, then turns or steps according to where the protagonist is,
 * and waits out a random pause counted from activation. It then shouts an alert. A random check
 * may draw a ticket that makes it wave (ticket 0) or crouch and fire a burst (ticket 1). Otherwise
 * it reports AlertProcessed at once if the protagonist is near, or after an extra random wait if
 * the protagonist is far. _debugString collects short tags for the choices made.
 */
using System;
using Zenmetor.ContractKiller3.AI.Humanoid;
using UnityEngine;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States {
  public class AlertLow_Reaction : BaseSubstate, IStateImplementation {
    public AlertLow_Reaction(IAIControllable me) : base (me) {}
    /// <summary>
    /// The pause in OnAlertedPose is counted from this moment, so time spent turning or stepping is
    /// taken out of it.
    /// </summary>
    private float _startTimestamp;
    private string _debugString;

    public void Activate() {
      _startTimestamp = UnityEngine.Time.time;
      _debugString = string.Empty;
      me.model.ToIdle(IdlePoses.Standing, OnIdle);
    }

    public void OnIdle(IHumanoidIdleModel idelModel) {
      // check the angle - small angl to the forward - go forward
      UnityEngine.Vector3 displacement = me.protagonistTargeter() - me.model.position;
      displacement.y = 0;
      displacement.Normalize();
      // Both vectors are unit length on the ground plane, so the dot product is the cosine of the
      // angle between them. Above 0.8 (within about 37 degrees) the target is ahead, below -0.8 it
      // is behind, and otherwise it is to the side, where the unit walks 0.35 units toward it.
      float product = UnityEngine.Vector3.Dot(displacement, me.model.direction);
      if (product > 0.8f) {
        _debugString += " fwd";
        me.model.ToIdle(IdlePoses.AlertedForward, OnAlertedPose);
      } else if (product < -0.8f) {
        _debugString += " back";
        me.model.ToIdle(IdlePoses.AlertedBackward, OnAlertedPose);
      } else {
        _debugString += " side";
        UnityEngine.Vector3 dp = displacement * 0.35f;
        me.model.RelocateToIdle(
          MotionPoses.Walk,
          new Vector3[] { me.model.position, me.model.position + dp },
          displacement,
          IdlePoses.AlertedForward,
          null,
          OnAlertedPose
        );
      }
    }

    public void OnAlertedPose(IHumanoidIdleModel idleModel) {
      float ellapsed = UnityEngine.Time.time - _startTimestamp;
      float waitTime = UnityEngine.Random.Range(me.settings.low_alert_pause_min_duration, me.settings.low_alert_pause_max_duration);
      // Example: a 3 s pause drawn after 1.2 s already spent reacting leaves 1.8 s to wait.
      float restTime = waitTime - ellapsed;
      idleModel.EnableLookAt(me.protagonistTargeter);
      me.runner.StartCoroutine(CoroutineUtils.WaitFor(restTime, () => OnWaitingDone(idleModel)));
    }

    public void OnWaitingDone(IHumanoidIdleModel idleModel) {
      bool reactionTriggered = false;
      GameMessenger.Get<MessageAllertingShout>().Send();
      // Only ticket numbers 0 and 1 start a reaction; no ticket, or any other number, falls
      // through to the distance-based default below. The ticket is returned right after its
      // reaction starts.
      if (UnityEngine.Random.Range(0f, 1f) < me.settings.low_alert_additional_action_probability) {
        var t = me.ticketSystem.randomAlertReactionTickets.GetTicket();
        if (t != null) {
          switch (t.number) {
            case 0:
              _debugString += " t_wav";
              idleModel.DoAlertWaving(() => me.messaging.TriggerEvent(BaseEvent<AlertProcessed>.Instance));
              reactionTriggered = true;
              break;
            case 1:
              _debugString += " t_sht";
              me.model.ToShooting(ShootingPoses.OpenSpaceCrouch, me.protagonistTargeter, OnReadyToShoot);
              reactionTriggered = true;
              break;
          }
          t.Return();
        }
      }
      if (!reactionTriggered) {
        // Nearer than the threshold, the alert ends immediately; farther away, the unit first
        // keeps looking for a random seek duration.
        if (UnityEngine.Vector3.Distance (me.protagonistTargeter (), me.model.position) < me.settings.low_alert_long_range_threshold_meters) {
          _debugString += " def_sh";
          me.messaging.TriggerEvent (BaseEvent<AlertProcessed>.Instance);
        } else {
          _debugString += " def_lng";
          float extra_wait = UnityEngine.Random.Range (me.settings.low_alert_long_range_min_seek_duration, me.settings.low_alert_long_range_max_seek_duration);
          me.runner.StartCoroutine (CoroutineUtils.WaitFor (extra_wait, () => me.messaging.TriggerEvent (BaseEvent<AlertProcessed>.Instance)));
        }
      }
    }

    private void OnReadyToShoot(IHumanoidShootingModel model) {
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

    /// <summary>
    /// Tags build up from Activate onward, for example " side t_sht".
    /// </summary>
    public override string DebugInfo {
      get{ return base.DebugInfo + _debugString; }
    }
  }
}
